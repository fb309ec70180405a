/*
 * Lets an entity expose a settable integer Id through one shared contract.
 */
using System;

namespace Sydevan.Asms2
{
    public interface IEntityWithId
    {
        Int32 Id { get; set; }
    }
}
