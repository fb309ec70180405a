using System.Text.Json;
using System.Text.Json.Serialization;

namespace ASMS2.BO
{
    public static partial class DataUtils
    {
        /// <summary>
        /// The value as JSON for audit payloads and keys. ignoreNulls leaves out null members;
        /// ignoreLoops writes a reference back to an object already being written as null
        /// instead of failing.
        /// </summary>
        public static string GetJson(object value, bool ignoreNulls, bool ignoreLoops = false)
        {
            var options = new JsonSerializerOptions();
            if (ignoreNulls)
                options.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
            if (ignoreLoops)
                options.ReferenceHandler = ReferenceHandler.IgnoreCycles;
            return JsonSerializer.Serialize(value, value?.GetType() ?? typeof(object), options);
        }
    }
}
