using System;

namespace Sydevan.CAM.Common.Attributes
{
    /// <summary>
    /// Describes a module that a licence can grant; FileExtension names the file format it handles.
    /// </summary>
    public class ModuleInfo : Attribute
    {
        public string FileExtension { get; set; }
    }
}
