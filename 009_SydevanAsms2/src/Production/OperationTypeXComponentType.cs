/*
 * Links an operation type to a component type through a rule expression, AutoApplyFormula, which
 * is edited in the rule expression editor.
 */
using Sydevan.Data;
using Sydevan.Data.Metadata;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Sydevan.Asms2.Production {
    [Table("OperationTypesXComponentType")]
    [Serializable]
    public class OperationTypeXComponentType : Asms2PersistentEntity {
        [PersistentField]
        [Browsable(false)]
        [Editable(false)]
        [ReadOnly(true)]
        public virtual int Id { get; set; }
        [PersistentField]
        [Browsable(false)]
        public virtual int IdComponentType { get; set; }
        [PersistentField]
        [Display(Name = "resx:operationType")]
        public virtual int IdOperationType { get; set; }
        [PersistentField]
        [Display(Name = "resx:autoApplyFormula")]
        [PropertyMetadata(Editor = PropertyEditor.RuleExpression)]
        public virtual string AutoApplyFormula { get; set; }

        /// <summary>
        /// New links start with the expression text False rather than null, so a freshly created
        /// row already holds a formula.
        /// </summary>
        public OperationTypeXComponentType() {
            AutoApplyFormula = "False";
        }
    }
}
