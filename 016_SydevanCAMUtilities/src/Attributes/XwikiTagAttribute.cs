using System;

namespace Sydevan.CAM.Utilities.Attributes
{
    /// <summary>
    /// Names the help page (wiki tag) that documents a class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public partial class XwikiTagAttribute : Attribute
    {
        public string Tag { get; }

        public XwikiTagAttribute(string tag)
        {
            Tag = tag;
        }
    }
}
