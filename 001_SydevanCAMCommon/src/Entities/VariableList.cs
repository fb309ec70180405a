/*
 * XML wrapper whose Variable items sit directly under VariableList; Clone copies the list with
 * ProcHelper.CloneCollection.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Sydevan.CAM.Utilities.Processing;

namespace Sydevan.CAM.Common.Entities
{
    /// <summary>
    ///     Variable list
    /// </summary>
    [XmlRoot(ElementName = "VariableList")]
    public class VariableList
    {
        /// <summary>
        /// XmlElement on the list writes each item as a repeated Variable element with no wrapping
        /// container.
        /// </summary>
        [XmlElement(ElementName = "Variable")] public List<Variable> Variable { get; set; }

        public VariableList() {
        }

        protected VariableList(VariableList other) {
            Variable = ProcHelper.CloneCollection<List<Variable>, Variable>(other.Variable);
        }

        public object Clone() {
            return new VariableList(this);
        }
    }
}
