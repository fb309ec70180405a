using System.IO;
using System.Text.Json;

namespace Sydevan.CAM.CommonExport.Entities
{
    /// <summary>
    /// A component file of the export side (machine, production post, edge bander …), stored as JSON.
    /// </summary>
    public abstract partial class Component
    {
        /// <summary>
        /// Reads a component of type T from the JSON that the reader holds.
        /// </summary>
        public static T Load<T>(StreamReader reader) where T : Component
        {
            return JsonSerializer.Deserialize<T>(reader.ReadToEnd());
        }
    }
}
