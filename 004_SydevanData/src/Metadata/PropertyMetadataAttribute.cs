/*
 * Attribute holding per-property editor settings as plain settable properties: names, read-only
 * and null flags, description, group, ordinal, editor, filter, item source, tree parent column and
 * a method name; it has no logic.
 */
using System;
using System.Collections.Generic;

namespace Sydevan.Data.Metadata
{
    public class PropertyMetadataAttribute : Attribute
    {
        public String CustomEditName { get; set; }
        public String Name { get; set; }
        public bool IsReadOnly { get; set; }
        public bool AcceptsNull { get; set; }
        public String Description { get; set; }
        public String Group { get; set; }
        public int Ordinal { get; set; }
        public PropertyEditor Editor { get; set; }
        public String Filter { get; set; }
        public System.Collections.IEnumerable GetItems { get; set; }
        public String TreeParentColumn { get; set; }
        public String GetDefinedPropertiesMethod { get; set; }
    }
}
