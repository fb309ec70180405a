/*
 * XML-serializable record of one variable and its question prompt. Key is written as an attribute
 * and every other property as a child element. QuestionType starts as "12" on each new instance.
 * Clone copies every property into a new instance.
 */
using System;
using System.Xml.Serialization;

namespace Sydevan.CAM.Common.Entities
{
    /// <summary>
    ///     Variable
    /// </summary>
    [XmlRoot(ElementName = "Variable")]
    public class Variable : ICloneable
    {
        [XmlElement(ElementName = "Color")] public string Color { get; set; }

        [XmlElement(ElementName = "Editable")] public string Editable { get; set; }

        /// <summary>
        /// Written as an attribute of the Variable element, not as a child element.
        /// </summary>
        [XmlAttribute(AttributeName = "Key")] public string Key { get; set; }

        [XmlElement(ElementName = "QuestID")] public string QuestID { get; set; }

        [XmlElement(ElementName = "QuestionChoice")]
        public string QuestionChoice { get; set; }

        [XmlElement(ElementName = "QuestionExplanation")]
        public string QuestionExplanation { get; set; }

        [XmlElement(ElementName = "QuestionParam")]
        public string QuestionParam { get; set; }

        /// <summary>
        /// XmlSerializer builds the object with the parameterless constructor, so a missing
        /// QuestionType element leaves this default in place.
        /// </summary>
        [XmlElement(ElementName = "QuestionType")]
        public string QuestionType { get; set; } = "12";

        [XmlElement(ElementName = "QuestionValue")]
        public string QuestionValue { get; set; }

        [XmlElement(ElementName = "Question")] public string Question { get; set; }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor.
        /// </summary>
        public Variable() {
        }

        /// <summary>
        /// All properties are strings, which are immutable, so copying them gives the clone values
        /// that edits to the original cannot change.
        /// </summary>
        protected Variable(Variable variable) : this() {
            Color = variable.Color;
            Editable = variable.Editable;
            Key = variable.Key;
            QuestID = variable.QuestID;
            QuestionChoice = variable.QuestionChoice;
            QuestionExplanation = variable.QuestionExplanation;
            QuestionParam = variable.QuestionParam;
            QuestionType = variable.QuestionType;
            QuestionValue = variable.QuestionValue;
            Question = variable.Question;
        }

        public object Clone() {
            return new Variable(this);
        }
    }
}
