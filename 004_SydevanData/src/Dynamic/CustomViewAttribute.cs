/*
 * Attribute holding a path, an optional default filter and the names passed as include. It has no
 * behaviour of its own.
 */
using System;

namespace Sydevan.Data.Dynamic
{
    public class CustomViewAttribute : Attribute
    {
        public string Path { get; private set; }
        public string DefaultFilter { get; set; }
        public string[] Include { get; private set; }

        public CustomViewAttribute(string path, params string[] include)
        {
            this.Path = path;
            this.Include = include;
        }

    }
}
