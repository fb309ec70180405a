// Stand-in for AvalonEdit's syntax highlighting definitions (IHighlightingDefinition and the type converter
// that finds one by name), which no registry serves: a definition is its language name, with no rules.
using System;
using System.ComponentModel;
using System.Globalization;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }
    }

    public class HighlightingDefinitionTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>The definition named by the text; a blank text has none.</summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string name)
            {
                return string.IsNullOrWhiteSpace(name) ? null : new NamedDefinition(name.Trim());
            }
            return base.ConvertFrom(context, culture, value);
        }

        sealed class NamedDefinition : IHighlightingDefinition
        {
            public NamedDefinition(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }
        }
    }
}
