/*
 * Persists a named workflow script whose Text is a JSON list of activities, parsed lazily into
 * Activities and cached in m_Activities. A validation rule requires Text to deserialize, and two
 * triggers reset the cache: blank text sets an empty list, and other text clears it for
 * re-parsing. Execute hands the script to Workflow, Running reports a live workflow's current
 * step, and LaunchAutomaticWorkflows starts every script assigned to this machine's name.
 */
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Threading;
using ASMS2.Common;

namespace Sydevan.Asms2.Workflows
{
    [Table("Scripts")]
    public class Script : Asms2PersistentEntity
    {
        private List<Activity> m_Activities;
        static Script()
        {
            Context.AddValidationRule<Script>(x => x.Text, x => ValidateScript(x.Text));
            Context.AddTrigger<Script>(x => string.IsNullOrWhiteSpace(x.Text), x => x.m_Activities = new List<Activity>());
            Context.AddTrigger<Script>(x => !string.IsNullOrWhiteSpace(x.Text), x => x.m_Activities = null);
        }

        /// <summary>
        /// Returns true only if deserializing succeeds; malformed JSON throws out of the rule
        /// instead of returning false.
        /// </summary>
        private static bool ValidateScript(string text)
        {
            JsonConvert.DeserializeObject<List<Activity>>(text);
            return true;
        }

        public virtual int Id { get; set; }

        public virtual string Name { get; set; }

        [PropertyMetadata(Editor = PropertyEditor.XmlEditor)]
        [JsonIgnore]
        public virtual string Text { get; set; }

        [Lookup(typeof(Metadata), "GetHostName", AllowMissingValues = true, Combo = true)]
        public virtual string ExecuteHostName { get; set; }

        [NotMapped]
        [Browsable(false)]
        public List<Activity> Activities
        {
            get
            {
                // Blank Text with no cached list returns null.
                if (m_Activities == null && !string.IsNullOrWhiteSpace(Text))
                    m_Activities = JsonConvert.DeserializeObject<List<Activity>>(Text);

                return m_Activities;
            }
        }

        public Workflow Execute(WaitCallback next = null, Dictionary<string, object> args = null, int currentStartCount = 1, Workflow owner = null)
        {
            return Workflow.Execute(this, next, args, currentStartCount, owner);
        }

        public static Script Parse(string script)
        {
            return new Script { Text = script };
        }

        [NotMapped]
        public string Running
        {
            get
            {
                // Only saved scripts (Id above 0) are looked up; the first live workflow with the
                // same script Id supplies its Current description.
                if (Id > 0)
                {
                    var workflow = Workflow.All.Keys.FirstOrDefault(x => x.Script.Id == Id);
                    if (workflow != null)
                        return workflow.Current;
                }

                return "not running";
            }
        }

        public static void LaunchAutomaticWorkflows()
        {
            // Each matching script starts its own workflow without waiting for it.
            foreach (var x in Asms2DbContext.GetThreadContext().Set<Script>().Where(x => x.ExecuteHostName == ConfigManager.MachineName))
                x.Execute();
        }
    }
}
