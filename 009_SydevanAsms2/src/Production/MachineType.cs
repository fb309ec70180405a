/*
 * Maps a named machine type in the MachineTypes table; its Id is persisted but marked non-editable
 * and read-only.
 */
using Sydevan.Data;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Sydevan.Asms2.Production {
    [Table("MachineTypes")]
    [Serializable]
    public class MachineType : Asms2PersistentEntity {
        [PersistentField]
        [Editable(false)]
        [ReadOnly(true)]
        public virtual int Id { get; set; }
        [PersistentField]
        public virtual string Name { get; set; }
    }
}
