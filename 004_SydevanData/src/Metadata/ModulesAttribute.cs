/*
 * Attribute tagging a member with module names. Match is true when the other object is a
 * ModulesAttribute that shares at least one name by ordinal comparison, e.g. {"A","B"} matches
 * {"B"} but not {"b"}; Get is shorthand for the constructor.
 */
using System;
using System.Linq;

namespace Sydevan.Data.Metadata
{
    public class ModulesAttribute : System.Attribute
    {
        public String[] Modules { get; set; }

        public ModulesAttribute(params String[] modules)
        {
            this.Modules = modules;
        }

        public override Boolean Match(Object obj)
        {
            var other = obj as ModulesAttribute;
            return other != null && this.Modules.Intersect(other.Modules).Any();
        }

        public static ModulesAttribute Get(params String[] modules)
        {
            return new ModulesAttribute(modules);
        }
    }
}
