namespace SympholightWebApi.Infrastructure {
    using Newtonsoft.Json;
    using System;
    using System.Net;
    
    
    public class IPAddressConverter : JsonConverter {
        
        public IPAddressConverter() {
        }
        
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            IPAddress address = value as IPAddress;
            // The as-cast yields null both for a null value and for a value of another type, so
            // both are rejected here.
            if ((address == null)) {
                throw new JsonSerializationException(StringTable.Get(2513));
            }
            writer.WriteValue(value.ToString());
        }
        
        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer) {
            return IPAddress.Parse(((string)(reader.Value)));
        }
        
        public override bool CanConvert(System.Type objectType) {
            return (objectType == typeof(IPAddress));
        }
    }
}
