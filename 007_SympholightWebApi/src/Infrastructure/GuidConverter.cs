/*
 * Converts Guid values to and from JSON strings. Reading uses TryParse, which leaves Guid.Empty
 * for unparsable or null text, so "abc" reads as all zeros instead of failing. A token that is not
 * a string still throws on the cast. Writing emits the default hyphenated ToString form.
 */
namespace SympholightWebApi.Infrastructure {
    using Newtonsoft.Json;
    using System;
    
    
    public class GuidConverter : JsonConverter {
        
        public GuidConverter() {
        }
        
        public override bool CanConvert(System.Type objectType) {
            return (objectType == typeof(Guid));
        }
        
        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer) {
            Guid guid = Guid.Empty;
            Guid.TryParse(((string)(reader.Value)), out guid);
            return guid;
        }
        
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            // A value that is not a boxed Guid throws a serialization error whose message comes
            // from StringTable.
            if ((value is Guid) == false) {
                throw new JsonSerializationException(StringTable.Get(2458));
            }
            writer.WriteValue(value.ToString());
        }
    }
}
