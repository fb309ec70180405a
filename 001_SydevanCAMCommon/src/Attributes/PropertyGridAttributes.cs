/*
 * Defines attributes that mark properties for property-grid file selection, localized categories,
 * serialization flags and exclusive numeric ranges. The static helpers on
 * FileSelectorEditorAttribute read the attribute back from a PropertyInfo. GetInitialDirectory
 * falls back to the shared template folder setting when no directory is given.
 */
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.Common.Properties;
using DevExpress.Mvvm.DataAnnotations;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Sydevan.CAM.Common.Attributes
{
    /// <summary>
    /// Add this attribute to a property to enable FileSelector/Folder for that property in the PropertyGridControl.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class FileSelectorEditorAttribute : PropertyGridEditorAttribute
    {

        /// <summary>
        /// Standard file-dialog filter syntax of description|pattern pairs; this default applies
        /// only when the attribute is present, since GetFilter returns an empty string for a
        /// property without it.
        /// </summary>
        public string Filter { get; set; } = "All files(*.*)|*.*";

        public string InitialDirectory { get; set; }

        public static string GetFilter(PropertyInfo info)
        {
            return info
                ?.GetCustomAttributes<FileSelectorEditorAttribute>(true)
                ?.FirstOrDefault()
                ?.Filter ?? string.Empty;
        }
        /// <summary>
        /// Tries in order: the first matching attribute (inherited ones included) and its
        /// InitialDirectory, then CustomSettings.Settings.TemplateFolder, then an empty string; a
        /// null info and a null InitialDirectory both reach the template folder.
        /// </summary>
        public static string GetInitialDirectory(PropertyInfo info)
        {
            return info?.GetCustomAttributes<FileSelectorEditorAttribute>(true)?.FirstOrDefault()?.InitialDirectory ?? CustomSettings.Settings.TemplateFolder ??string.Empty;

        }

    }

    [ExcludeFromCodeCoverage]
    public class LocalizedCategoryAttribute : CategoryAttribute
    {
        public Type ResourceType { get; set; }

        public LocalizedCategoryAttribute() { }

        public LocalizedCategoryAttribute(Type resourceType, string name)
            : base(name)
        {
            ResourceType = resourceType;
        }

        /// <summary>
        /// Sets the same state as the constructor above; only the parameter order is swapped.
        /// </summary>
        public LocalizedCategoryAttribute(string name, Type resourceType)
            : this(resourceType, name)
        {
        }

        /// <summary>
        /// A new ComponentResourceManager is built on each call, and the category name is looked up
        /// as a resource key in ResourceType's resources.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            if (ResourceType != null)
            {
                var manager = new ComponentResourceManager(ResourceType);
                return manager.GetString(value);
            }
            return string.Empty;
        }
    }

    public abstract class PropertySerializationAttribute : Attribute
    {
        protected PropertySerializationAttribute()
        {

        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class IsUserDefinableAttribute : PropertySerializationAttribute
    {
    }
    [AttributeUsage(AttributeTargets.Property)]
    public class OrderAttribute : PropertySerializationAttribute
    {
        public int Order { get; set; } = -1;
    }

    [ExcludeFromCodeCoverage]
    public class RangeBorderAttribute : System.ComponentModel.DataAnnotations.RangeAttribute
    {
        public RangeBorderAttribute(double minimum, double maximum) : base(minimum, maximum)
        {
        }

        /// <summary>
        /// Both bounds are exclusive: with (0, 10), 0 and 10 fail while 5 and 9.99 pass. Only boxed
        /// double and int values can pass; null, float, long, decimal and string values all return
        /// false.
        /// </summary>
        public override bool IsValid(object value)
        {
            var min = (double) Minimum;
            var max = (double) Maximum;

            if (value is double d)
            {
                return d > min && d < max;
            }

            if (value is int i)
            {
                return i > min && i < max;
            }

            return false;
        }


    }



}
