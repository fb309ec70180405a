/*
 * Attribute carrying one filter string, set only through its constructor.
 */
using System;

namespace Sydevan.Data.Metadata
{
    public class FilterAttribute : System.Attribute
    {
        public String Filter { get; private set; }
        public FilterAttribute(String filter)
        {
            this.Filter = filter;
        }
    }
}
