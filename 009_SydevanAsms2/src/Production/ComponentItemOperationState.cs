/*
 * Maps a ComponentItemOperationStates row that records one operation on one component item. The
 * machine, operator, start and end fields are nullable and may stay empty.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Sydevan.Asms2.Production
{
    [Table("ComponentItemOperationStates")]
    public class ComponentItemOperationState : Asms2PersistentEntity
    {
        public virtual int Id { get; set; }
        public virtual int ComponentItemId { get; set; }
        public virtual int OperationId { get; set; }
        public virtual int? MachineId { get; set; }
        public virtual int? OperatorId { get; set; }
        public virtual DateTime? StartDate { get; set; }
        public virtual DateTime? EndDate { get; set; }
    }
}
