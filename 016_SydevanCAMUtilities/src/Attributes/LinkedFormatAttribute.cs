using System;
using System.Linq;
using System.Reflection;

namespace Sydevan.CAM.Utilities.Attributes
{
    /// <summary>
    /// Links a property to the output formats that use it. A property without this attribute
    /// belongs to every format.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public partial class LinkedFormatAttribute : Attribute
    {
        public string[] Formats { get; }

        public LinkedFormatAttribute(params string[] formats)
        {
            Formats = formats ?? new string[0];
        }

        /// <summary>
        /// Tells whether the property is meant for the given format: true when it carries no
        /// LinkedFormat attribute, or when the attribute lists the format (ignoring case).
        /// </summary>
        public static bool IsAllowed(PropertyInfo property, string format)
        {
            if (property == null)
                return false;
            var attribute = property.GetCustomAttribute<LinkedFormatAttribute>(true);
            if (attribute == null)
                return true;
            return attribute.Formats.Any(x => string.Equals(x, format, StringComparison.OrdinalIgnoreCase));
        }
    }
}
