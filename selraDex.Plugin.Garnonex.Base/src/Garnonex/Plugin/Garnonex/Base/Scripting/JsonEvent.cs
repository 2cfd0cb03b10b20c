/*
 * Wraps an event name and its payload object for JSON exchange, mapping between the wire-form
 * event name and a payload class found by reflection in this namespace. Parse reads the event_name
 * and payload fields, resolves the payload class from a direction prefix plus the name, and
 * deserializes the payload into it. Create builds an event from an existing payload or a fresh
 * instance, and ToJson writes event_name and payload but not the enum property.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using Garnonex.Plugin.Base.Scripting;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Reflection;

namespace Garnonex.Plugin.Garnonex.Base.Scripting
{
    public class JsonEvent
    {
        [JsonIgnore]
        public IPayload.EventName eventName { get; private set; }

        public string event_name
        {
            // Everything up to and including the first underscore of the enum name is dropped, so
            // a member named A_B gives "B"; with no underscore IndexOf returns -1 and the whole
            // name is kept.
            get => this.eventName.ToString().Substring(this.eventName.ToString().IndexOf('_') + 1);
        }

        public IPayload payload { get; private set; }

        private class DictionaryReadConverterPatch : JsonConverter
        {
            public override bool CanConvert(Type objectType) => objectType == typeof(Dictionary<string, string>);

            /// <summary>
            /// An empty JSON array where a string dictionary is expected becomes an empty
            /// dictionary instead of failing, and any other non-object token also yields an empty
            /// dictionary.
            /// </summary>
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JToken t = JToken.Load(reader);
                if (t.Type == JTokenType.Array)
                {
                    return new Dictionary<string, string>();
                }
                else if (t.Type == JTokenType.Object)
                    return t.ToObject<Dictionary<string, string>>();
                return new Dictionary<string, string>();
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
        }

        public static JsonEvent Parse(string json, bool outbound = true)
        {
            var o = JObject.Parse(json);
            Type t = CreatePayloadType(o.GetValue("event_name").ToString(), outbound);

            var payload = o.GetValue("payload").ToString();

            // The payload type is known only at run time. If the result is not an IPayload, the
            // cast yields null and Create then throws.
            return Create(JsonConvert.DeserializeObject(payload, t, new DictionaryReadConverterPatch()) as IPayload);
        }
        /// <summary>
        /// The payload's class name must match an EventName member, ignoring case.
        /// </summary>
        public static JsonEvent Create(IPayload payload) => new JsonEvent(Enum.Parse<IPayload.EventName>(payload.GetType().Name, true), payload);
        public static JsonEvent Create(IPayload.EventName eventName)
        {
            // The payload class needs a public parameterless constructor.
            var payload = Activator.CreateInstance(CreatePayloadType(eventName)) as IPayload;
            return new JsonEvent(eventName, payload);
        }
        private JsonEvent(IPayload.EventName eventName, IPayload payload)
        {
            this.eventName = eventName;
            this.payload = payload;
        }
        private static Type CreatePayloadType(IPayload.EventName eventName)
        {
            var pName = eventName.ToString();
            // With no assembly name, Type.GetType searches only the calling assembly and the core
            // library, so payload classes must be defined there, in this namespace.
            var t = Type.GetType(MethodBase.GetCurrentMethod().DeclaringType.Namespace + "." + pName);
            if (t == null)
            {
                throw new Exception(pName + " is not defined");
            }

            return t;
        }

        /// <summary>
        /// The direction prefix is joined to the wire name before the case-insensitive enum parse.
        /// </summary>
        private static Type CreatePayloadType(string eventName, bool outbound) => CreatePayloadType(Enum.Parse<IPayload.EventName>(IPayload.PayloadClassNamePrefix(outbound) + eventName, true));

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
        public string PayloadToJson()
        {
            return JsonConvert.SerializeObject(this.payload);
        }
    }
}
