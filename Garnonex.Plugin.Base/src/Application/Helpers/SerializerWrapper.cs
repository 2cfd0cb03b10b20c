/*
 * Converts between objects and JSON with Newtonsoft.Json. Deserialization uses the library's
 * default settings, but serialization writes camelCase property names, so the two directions treat
 * property-name casing differently.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Garnonex.Plugin.Base.Application.Helpers
{
    public class SerializerWrapper : ISerializerWrapper
    {
        public SerializerWrapper()
        {
        }

        public T Deserialize<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value);
        }

        public string Serialize<T>(T obj)
        {
            // using camelCase property names.
            var serialiser = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };
            return JsonConvert.SerializeObject(obj, serialiser);
        }
    }
}
