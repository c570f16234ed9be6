// Stand-in for the host's settings serialization: a key missing from a node takes the property's
// JsonDefaultValue when the node is read.
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using IDEA.Settings.Attributes;

namespace IDEA.Settings.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class JsonDefaultValueAttribute(object value) : Attribute
    {
        public object Value { get; } = value;
    }
}

namespace IDEA.Settings.Serialization
{
    public class JsonAdvConverter : JsonConverterFactory
    {
        public override bool CanConvert(Type typeToConvert) => true;

        public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options)
        {
            return (JsonConverter)Activator.CreateInstance(typeof(PropertyConverter<>).MakeGenericType(typeToConvert));
        }

        private class PropertyConverter<T> : JsonConverter<T>
        {
            private static readonly PropertyInfo[] Properties =
                typeof(T).GetProperties().Where(property => property.CanRead && property.CanWrite).ToArray();

            public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                var json = JsonElement.ParseValue(ref reader);
                var value = Activator.CreateInstance<T>();
                foreach (var property in Properties)
                {
                    if (json.TryGetProperty(property.Name, out var element))
                        property.SetValue(value, element.Deserialize(property.PropertyType, options));
                    else if (property.GetCustomAttribute<JsonDefaultValueAttribute>() is { } defaultValue)
                        property.SetValue(value, Convert.ChangeType(defaultValue.Value, property.PropertyType));
                }
                return value;
            }

            public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
            {
                writer.WriteStartObject();
                foreach (var property in Properties)
                {
                    writer.WritePropertyName(property.Name);
                    JsonSerializer.Serialize(writer, property.GetValue(value), property.PropertyType, options);
                }
                writer.WriteEndObject();
            }
        }
    }
}
