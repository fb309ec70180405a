/*
 * Attribute carrying a URL string, set once through its constructor.
 */
using System;

namespace Sydevan.Data.Editing
{
    public class EditorUrlAttribute : Attribute
    {
        public string Url { get; }
        public EditorUrlAttribute(string url)
        {
            Url = url;
        }
    }
}
