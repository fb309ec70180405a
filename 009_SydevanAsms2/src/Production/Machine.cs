/*
 * Maps a machine whose type is fixed at creation and selects its custom property set. The static
 * constructor registers rules once per type: TypeId is required, and it is read-only once the
 * machine is no longer new. ChangeType enforces the same limit in code.
 */
using Sydevan.Data;
using Sydevan.Data.Business;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Sydevan.Asms2.Production {
    [Table("Machines")]
    [Serializable]
    public class Machine : EntityWithCustomProperties, IBusinessEntityUnion {
        [PersistentField]
        [Editable(false)]
        [ReadOnly(true)]
        public virtual int Id { get; set; }

        static Machine() {
            Context.AddReadOnlyRule<Machine>(x=>x.TypeId, x => !x.IsNew);
            Context.AddValidationRule<Machine>(x => x.TypeId, x => x.TypeId.HasValue, "Required");
        }
        public override bool IsEmpty() {
            return false;
        }

        [PersistentField]
        public virtual string Name { get; set; }
        /// <summary>
        /// A null TypeId looks up property set key 0 in the cache.
        /// </summary>
        public override PropertySetTable PropertySet => Sydevan.Data.Cache.CacheFactory.Get<PropertySetTable>(TypeId.GetValueOrDefault());
        [Browsable(false)]
        public virtual string Type { get; set; }
        [PersistentField]
        public virtual int? TypeId { get; set; }

        [Browsable(false)]
        public virtual int? EditId { get; set; }

        /// <summary>
        /// Throws for a saved machine, so the type can only be set before the first save.
        /// </summary>
        public void ChangeType(int typeId) {
            if (IsNew) TypeId = typeId;
            else throw new InvalidOperationException("Cannot change the type of an existing machine");
        }

        public int? GetTypeId() {
            return TypeId;
        }
    }
}
