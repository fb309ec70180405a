/*
 * Lets an entity expose a nullable integer EditId for reading and writing.
 */
using System;

namespace Sydevan.Asms2
{
    public interface IEntityWithEditId
    {
        Int32? EditId { get; set; }
    }
}
