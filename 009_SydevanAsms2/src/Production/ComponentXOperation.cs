/*
 * Maps a link row that ties an operation to a component and carries a project and an operation
 * type, stored in the ComponentsXOperation table.
 */
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Newtonsoft.Json;
using System;
using System.Linq.Expressions;

namespace Sydevan.Asms2.Production {
    [Serializable]
    [System.ComponentModel.DataAnnotations.Schema.Table("ComponentsXOperation")]
    public class ComponentXOperation : Asms2PersistentEntity {
        public virtual int Id { get; set; }
        [PersistentField]
        public virtual int IdOperation { get; set; }
        [PersistentField]
        public virtual int IdComponent { get; set; }
        [PersistentField]
        public virtual int IdProject { get; set; }

        [PersistentField]
        public virtual int IdOperationType { get; set; }

        static ComponentXOperation() {
            // Registers a read-only rule on IdOperationType once per type; the rule's condition is
            // that the stored value is above zero.
            Context.AddReadOnlyRule<ComponentXOperation>(x => x.IdOperationType, x => x.IdOperationType > 0);
        }
    }
}
