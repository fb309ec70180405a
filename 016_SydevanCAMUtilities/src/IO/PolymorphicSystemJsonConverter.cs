using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Sydevan.CAM.Utilities.IO
{
    /// <summary>
    /// System.Text.Json converter for a class family: an object is written with the members of
    /// its concrete class (its public "Type" member names that class) and read back as the class
    /// that "Type" names. The attribute that names this converter is not inherited, so the
    /// concrete class is handled by its default contract.
    /// </summary>
    public class PolymorphicSystemJsonConverter<T> : JsonConverter<T> where T : class, ITypeDiscriminator
    {
        public override bool CanConvert(Type typeToConvert) => typeof(T).IsAssignableFrom(typeToConvert);

        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            using (var document = JsonDocument.ParseValue(ref reader))
            {
                string name = null;
                foreach (var property in document.RootElement.EnumerateObject())
                    if (string.Equals(property.Name, TypeDiscriminatorResolver.PropertyName, StringComparison.OrdinalIgnoreCase))
                        name = property.Value.GetString();
                var target = TypeDiscriminatorResolver.Resolve(typeof(T), name);
                return (T)document.RootElement.Deserialize(target, options);
            }
        }

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            JsonSerializer.Serialize(writer, value, value.GetType(), options);
        }
    }
}
