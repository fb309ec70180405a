// Stand-in for the saw engine's operation entities (Sydevan.CAM.ASF.Entities.Operations): the operation types it
// knows, by name. The engine's own operation classes are not here, so it knows none.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sydevan.CAM.ASF.Entities.Operations
{
    public abstract class OperationBase
    {
        public static Dictionary<string, Type> AllTypes { get; } = typeof(OperationBase).Assembly.GetTypes()
            .Where(t => !t.IsAbstract && typeof(OperationBase).IsAssignableFrom(t))
            .ToDictionary(t => t.Name);
    }
}
