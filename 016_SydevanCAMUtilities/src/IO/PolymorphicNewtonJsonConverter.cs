using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Sydevan.CAM.Utilities.IO
{
    /// <summary>
    /// Newtonsoft.Json converter for a class family: an object is written as usual (its public
    /// "Type" member names its class) and read back as the class that "Type" names.
    /// </summary>
    public class PolymorphicNewtonJsonConverter<T> : JsonConverter where T : class, ITypeDiscriminator
    {
        public override bool CanConvert(Type objectType) => typeof(T).IsAssignableFrom(objectType);

        // Writing is left to the default contract, which already holds "Type".
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            var json = JObject.Load(reader);
            var name = json.GetValue(TypeDiscriminatorResolver.PropertyName, StringComparison.OrdinalIgnoreCase)?.Value<string>();
            var target = TypeDiscriminatorResolver.Resolve(typeof(T), name);
            var result = Activator.CreateInstance(target, true);
            using (var subReader = json.CreateReader())
                serializer.Populate(subReader, result);
            return result;
        }
    }
}
