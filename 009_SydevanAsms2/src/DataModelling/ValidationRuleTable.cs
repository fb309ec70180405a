/*
 * Maps the ValidationRules table as an abstract persistent entity. Each row holds an optional
 * property id, a rule type and text, a range given as two strings, and a pattern.
 */
using Sydevan.Data.Business;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Sydevan.Asms2.DataModelling
{
    [Table("ValidationRules")]
    public abstract class ValidationRuleTable : Asms2PersistentEntity
    {
        public virtual Int32 Id { get; set; }

        public virtual Int32? PropertyId { get; set; }

        public virtual String Type { get; set; }

        public virtual String ValidationRule { get; set; }

        public virtual String RangeFrom { get; set; }

        public virtual String RangeTo { get; set; }

        public virtual String Pattern { get; set; }
    }
}
