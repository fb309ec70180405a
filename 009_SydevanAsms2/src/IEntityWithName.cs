/*
 * Lets an entity expose a settable string Name through one shared contract.
 */
using System;

namespace Sydevan.Asms2
{
    public interface IEntityWithName
    {
        String Name { get; set; }
    }
}
