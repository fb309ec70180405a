// Stand-in for DevExpress's PropertyGridEditorAttribute (DevExpress.Mvvm.DataAnnotations), which no registry serves:
// a plain attribute that names the editor template a property grid uses for a property.
using System;

namespace DevExpress.Mvvm.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class PropertyGridEditorAttribute : Attribute
    {
        public string TemplateKey { get; set; }
    }
}
