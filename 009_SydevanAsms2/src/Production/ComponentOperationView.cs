/*
 * Lists the operation type and machine names for one component by projecting its
 * ComponentXOperation rows along the IdOperation paths. ToList runs the query immediately and
 * returns a materialized list.
 */
using Sydevan.Data.Dynamic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sydevan.Asms2.Production
{
    public class ComponentOperationView
    {
        [Path("IdOperation.IdOperationType.Name")]
        public string Type { get; set; }

        [Path("IdOperation.IdMachine.Name")]
        public string Machine { get; set; }

        public static IEnumerable<ComponentOperationView> GetOperations(int componentId)
        {
            return Asms2DbContext.GetThreadContext().Set<ComponentXOperation>().Where(x => x.IdComponent == componentId).CreateProjection<ComponentOperationView>().ToList();
        }
    }
}
