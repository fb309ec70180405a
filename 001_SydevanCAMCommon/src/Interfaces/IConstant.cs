/*
 * Cloneable named constant with comment and group, whose settable string Value is typed by a
 * SupportedTypes member.
 */
using System;
using Sydevan.CAM.Common.Entities;

namespace Sydevan.CAM.Common.Interfaces
{
    public interface IConstant : ICloneable
    {
        string Name { get; }
        string Value { get; set; }
        string Comment { get; }
        string Group { get; }
        SupportedTypes TypeName { get; }
    }
}
