using System.Text.Json;
using System.Text.Json.Serialization;

namespace UI.Expressions
{
    public class InfoUI
    {
        public string[] Filters { get; set; }

 
        public string Name { get; set; }

 
        public object Data { get; set; }

        /// <summary>
        /// Gets or sets the script.
        /// </summary>
        /// <value>
        /// The script.
        /// </value>
        public string Script { get; set; }
    }
    /// <summary>
    /// The payload for the template editor: help data plus the template text, which defaults to
    /// empty.
    /// </summary>
    public class ContextLiquid
    {
        public InfoUI UI { get; set; }
        public string Input { get; set; } = string.Empty;
    }
}
