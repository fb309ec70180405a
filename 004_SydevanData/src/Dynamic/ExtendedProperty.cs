/*
 * Plain data holder describing a property by name, path, category and data type.
 */
using System.Linq.Expressions;

namespace Sydevan.Data.Dynamic
{
    public class ExtendedProperty
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string Category { get; set; }
        public string DataType { get; set; }
    }
}
