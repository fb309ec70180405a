/*
 * Represents one script step: the name of the activity method, an optional variable name for its
 * result, and raw arguments keyed by parameter name.
 */
using Sydevan.Data.Metadata;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Sydevan.Asms2.Workflows
{
    public class Activity
    {
        public string Action { get; set; }

        public string Result { get; set; }

        public Dictionary<string, object> Args = new Dictionary<string, object>();
    }
}
