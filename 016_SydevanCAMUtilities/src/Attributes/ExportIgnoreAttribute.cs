using System;

namespace Sydevan.CAM.Utilities.Attributes
{
    /// <summary>
    /// Marks a member that an export leaves out.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ExportIgnoreAttribute : Attribute
    {
    }
}
