/*
 * Holds a grid's saved view state, meaning its layout string, its search, filter and summary
 * switches and its unbound columns, and converts it to and from JSON with Newtonsoft.Json.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ASMS2.DAL
{
    public class GridLayout
    {
        public string Layout { get; set; }
        public bool ShowSearch { get; set; }
        public bool ShowFilter { get; set; }
        public bool ShowSummaries { get; set; }

        public List<UnboundColumn> UnboundColumns { get; set; }

        public static string Stringify(string layout, bool showSearch, bool showFilter, bool showSummaries, List<GridLayout.UnboundColumn> columns)
        {
            return JsonConvert.SerializeObject(new GridLayout()
            {
                Layout = layout,
                ShowSearch = showSearch,
                ShowFilter = showFilter,
                ShowSummaries = showSummaries,
                UnboundColumns = columns
            });
        }

        public static GridLayout Parse(string layout)
        {
            // Blank input gives null. Text whose first non-space character is { is read as JSON;
            // any other text becomes a bare layout string, leaving all switches false and
            // UnboundColumns null.
            if (!string.IsNullOrWhiteSpace(layout))
            { 
                if (layout.TrimStart().StartsWith("{"))
                    return JsonConvert.DeserializeObject<GridLayout>(layout);
                else
                    return new GridLayout() { Layout = layout };
            }
            return null;
        }

        public class UnboundColumn
        {
            public string Header { get; set; }
            public string Name { get; set; }
            public string Expression { get; set; }
            public int Type { get; set; }
        }
    }
}
