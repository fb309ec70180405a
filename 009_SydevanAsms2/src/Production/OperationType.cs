/*
 * Maps an operation type: a name, a flag telling whether it is optimizable, a nullable
 * assembly-level flag, and a descriptor string.
 */
using Sydevan.Data;
using Sydevan.Data.Business;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Sydevan.Asms2.Production {
    [Table("OperationTypes")]
    [Serializable]
    public class OperationType : Asms2PersistentEntity {
        [PersistentField]
        [Editable(false)]
        [ReadOnly(true)]
        public virtual int Id { get; set; }
        [PersistentField]
        public virtual string Name { get; set; }
        [PersistentField]
        public virtual bool Optimizable { get; set; }
        [PersistentField]
        public virtual string Descriptor { get; set; }
        /// <summary>
        /// Null leaves the assembly-level setting unset rather than false.
        /// </summary>
        [PersistentField]
        public virtual bool? AssemblyLevel { get; set; }
    }
}
