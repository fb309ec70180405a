using System;
using System.Reflection;

namespace Sydevan.CAM.Utilities.Attributes
{
    public partial class XwikiTagAttribute
    {
        /// <summary>
        /// The help page of a property, a type, or an object's class; null when none is named.
        /// </summary>
        public static string GetTag(object obj)
        {
            MemberInfo member = obj as MemberInfo ?? obj?.GetType();
            return member?.GetCustomAttribute<XwikiTagAttribute>(true)?.Tag;
        }
    }

    /// <summary>
    /// The attribute values the front end reads off properties and objects.
    /// </summary>
    public static class AttributeExtensions
    {
        /// <summary>
        /// The help page of the property, type or object (see XwikiTagAttribute.GetTag).
        /// </summary>
        public static string GetTag(this object obj) => XwikiTagAttribute.GetTag(obj);

        /// <summary>
        /// The licence key that must be allowed for the property to be shown; null when it needs none.
        /// </summary>
        public static string GetKey(this PropertyInfo property) => LicenseAttribute.GetKey(property);
    }

    /// <summary>
    /// Shows a property only where the licence allows the key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class LicenseAttribute : Attribute
    {
        public string Key { get; }

        public LicenseAttribute(string key)
        {
            Key = key;
        }

        /// <summary>
        /// The key of the property's licence attribute; null when it has none.
        /// </summary>
        public static string GetKey(PropertyInfo property) => property?.GetCustomAttribute<LicenseAttribute>(true)?.Key;
    }
}
