using System;

namespace Sydevan.STOCK.Common
{
    /// <summary>
    /// Marks a property of a view entity that is a column of the projection it reads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ProjectionColumnAttribute : Attribute
    {
    }
}
