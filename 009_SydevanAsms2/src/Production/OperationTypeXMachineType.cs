/*
 * Links a machine type to an operation type through a rule expression, Formula, edited in the rule
 * expression editor; both Ids but the operation type are hidden from the property grid.
 */
using Sydevan.Data;
using Sydevan.Data.Metadata;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Sydevan.Asms2.Production {
    [Table("OperationTypesXMachineType")]
    [Serializable]
    public class OperationTypeXMachineType : Asms2PersistentEntity {
        [PersistentField]
        [Browsable(false)]
        public virtual int Id { get; set; }
        [PersistentField]
        [Browsable(false)]
        public virtual int MachineTypeId { get; set; }
        [PersistentField]
        [Display(Name = "resx:operationType")]
        public virtual int OperationTypeId { get; set; }
        [PersistentField]
        [Display(Name = "resx:formula")]
        [PropertyMetadata(Editor=PropertyEditor.RuleExpression)]
        public virtual string Formula { get; set; }

        /// <summary>
        /// New links default to the text True, the opposite of the False default on the component
        /// type link.
        /// </summary>
        public OperationTypeXMachineType() {
            Formula = "True";
        }
    }
}
