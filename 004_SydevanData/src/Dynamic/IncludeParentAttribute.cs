/*
 * Attribute carrying a path; two instances are equal when their paths match case-insensitively
 * under invariant culture, and any other object falls back to base equality.
 */
using System;

namespace Sydevan.Data.Dynamic
{
    public class IncludeParentAttribute : Attribute
    {
        public string Path { get;private set; }
        public IncludeParentAttribute(string path)
        {
            Path = path;
        }

        public override bool Equals(object obj)
        {
            var other = obj as IncludeParentAttribute;
            if (other != null)
                return String.Equals(Path, other.Path, StringComparison.InvariantCultureIgnoreCase);
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return Path.GetHashCode();
        }
    }
}
