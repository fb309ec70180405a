/*
 * Maps a production operation with a type, a sequence number, estimated machine hours, and
 * optional links to an assembly, machine, project, component and due date. Its operation type
 * behaves like a machine's type. Static rules make the type required (above zero) and read-only
 * once the operation is saved. ChangeType only works on new operations, and the type Id also keys
 * the cached custom property set.
 */
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Cache;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Sydevan.Asms2.Production {
    [Table("Operations")]
    [Serializable]
    public class Operation : EntityWithCustomProperties, IBusinessEntityUnion {
        [PersistentField]
        [Editable(false)]
        [ReadOnly(true)]
        [Display(Name = "Id", Order = 1)]
        public virtual int Id { get; set; }

        static Operation() {
            // Rules are registered once, when the type is first used, not per instance.
            Context.AddReadOnlyRule<Operation>(x => x.IdOperationType, x => !x.IsNew);
            Context.AddValidationRule<Operation>(x => x.IdOperationType, x => x.IdOperationType > 0, "Required");
        }


        [PersistentField]
        [Display(Name = "resx:name")]
        [Browsable(false)]
        public virtual string Name { get; set; }

        [PersistentField]
        public virtual int SeqNo { get; set; }

        [PersistentField]
        [Display(Name = "resx:operationType", Order = 2)]
        public virtual int IdOperationType { get; set; }



        [PersistentField]
        [Display(Name = "Estimated Machine Hours", Order = 3)]
        [Browsable(false)]
        public virtual decimal? EstimatedMachineHours { get; set; }

        /// <summary>
        /// Assembly, machine, project and state are persisted but hidden and read-only in the
        /// editor.
        /// </summary>
        [PersistentField]
        [Editable(false)]
        [Browsable(false)]
        [ReadOnly(true)]
        [Display(Name= "Assembly", Order = 4)]
        public virtual int? IdAssembly { get; set; }

        [PersistentField]
        [Editable(false)]
        [ReadOnly(true)]
        [Display(Name = "Machine", Order = 5)]
        [Browsable(false)]
        public virtual int? IdMachine { get; set; }



        [Browsable(false)]
        public virtual int? EditId { get; set; }

        [PersistentField]
        [Editable(false)]
        [Browsable(false)]
        [ReadOnly(true)]
        public virtual int? IdProject { get; set; }

        [PersistentField]
        [Editable(false)]
        [Browsable(false)]
        [ReadOnly(true)]
        public virtual string State { get; set; }

        /// <summary>
        /// Unlike the other link fields it is marked editable, so it can still be changed in the
        /// editor.
        /// </summary>
        [PersistentField]
        [Browsable(false)]
        [ReadOnly(false)]
        public virtual int? ComponentId { get; set; }

        [PersistentField]
        [Browsable(false)]
        public virtual DateTime? Due { get; set; }


        /// <summary>
        /// Always non-empty, whatever the fields hold.
        /// </summary>
        public override bool IsEmpty() {
            return false;
        }

        /// <summary>
        /// The cache key is the operation type Id; an unset type gives 0, which the validation rule
        /// rejects.
        /// </summary>
        public override PropertySetTable PropertySet => CacheFactory.Get<PropertySetTable>(IdOperationType);

        public void ChangeType(int typeId) {
            if (IsNew) IdOperationType = typeId;
            else throw new InvalidOperationException("Cannot change the type of an existing operation");
        }

        public int? GetTypeId() {
            return IdOperationType;
        }
    }
}
