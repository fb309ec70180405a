/*
 * Links a machine to an operation by IdMachine and IdOperation, with a free-text Params string;
 * unlike the machine type link it carries no formula or display metadata.
 */
using Sydevan.Data;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Sydevan.Asms2.Production {
    [Table("OperationTypesXMachine")]
    [Serializable]
    public class OperationTypeXMachine : Asms2PersistentEntity {
        [PersistentField]
        [Editable(false)]
        [ReadOnly(true)]
        public virtual int Id { get; set; }
        [PersistentField]
        public virtual int IdMachine { get; set; }
        [PersistentField]
        public virtual int IdOperation { get; set; }
        [PersistentField]
        public virtual string Params { get; set; }
    }
}
