/*
 * Lets an entity expose a nullable Guid RowIdentity for reading and writing.
 */
using System;

namespace Sydevan.Asms2
{
    public interface IEntityWithRowIdentity
    {
        Guid? RowIdentity { get; set; }
    }
}
