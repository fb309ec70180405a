using System;

namespace Sydevan.CAM.Utilities.Attributes
{
    /// <summary>
    /// Marks a class whose properties are shown by the output format they are linked to (LinkedFormatAttribute).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class FormatDependentAttribute : Attribute
    {
        /// <summary>
        /// Tells whether the object's class is marked format dependent.
        /// </summary>
        public static bool CheckDependent(object obj)
        {
            return obj != null && Attribute.IsDefined(obj.GetType(), typeof(FormatDependentAttribute), true);
        }
    }
}
