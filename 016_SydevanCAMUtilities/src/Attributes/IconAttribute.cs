using System;

namespace Sydevan.CAM.Utilities.Attributes
{
    /// <summary>
    /// Names the image (svg or png path) that an editor shows beside a property or class.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class IconAttribute : Attribute
    {
        public string Path { get; }

        public IconAttribute(string path)
        {
            Path = path;
        }
    }
}
