/*
 * Read-only shape of one operation state row for a component item, with start and end times, and
 * with names reached through reference paths.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using System;

namespace Sydevan.Asms2.Production {
    [CustomView("ComponentItemOperationStates")]
    public class OperationStateView : BusinessEntity {
        public int Id { get; set; }
        /// <summary>
        /// Each Path follows references from the row's own ids, here component item to component to
        /// project to the project name, exposed as SalesOrder.
        /// </summary>
        [Path("ComponentItemId.IdComponent.IdProject.Name")]
        public string SalesOrder { get; set; }
        [Path("ComponentItemId.IdComponent.Name")]
        public string Component { get; set; }
        [Path("ComponentItemId.IdPO.Name")]
        public string ProductionOrder { get; set; }
        [Path("OperationId.IdOperationType.Name")]
        public string OperationType { get; set; }
        [Path("OperationId.SeqNo")]
        public int SeqNo { get; set; }
        [Path("MachineId.Name")]
        public string Machine { get; set; }
        [Path("MachineId.TypeId.Name")]
        public string MachineType { get; set; }
        [Path("OperatorId.LastName")]
        public string Operator { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
    }
}
