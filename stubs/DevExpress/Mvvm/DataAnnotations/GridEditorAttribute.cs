// Stand-in for DevExpress's GridEditorAttribute (DevExpress.Mvvm.DataAnnotations), which no registry serves:
// a plain attribute that names the editor template a grid column uses for a property.
using System;

namespace DevExpress.Mvvm.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class GridEditorAttribute : Attribute
    {
        public string TemplateKey { get; set; }
    }
}
