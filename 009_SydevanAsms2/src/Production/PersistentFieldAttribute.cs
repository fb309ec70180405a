using System;

namespace Sydevan.Asms2.Production
{
    /// <summary>
    /// Marks a property that is stored in a column of the entity's own table.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PersistentFieldAttribute : Attribute
    {
    }
}
