/*
 * Converts PhysicalAddress values to and from JSON strings. Writing formats each address byte with
 * a StringTable format string and joins the parts with a StringTable separator. Reading hands the
 * text to PhysicalAddress.Parse, so written values read back only if that layout is one Parse
 * accepts.
 */
namespace SympholightWebApi.Infrastructure {
    using Newtonsoft.Json;
    using System;
    using System.Linq;
    using System.Net.NetworkInformation;
    
    
    public class PhysicalAddressConverter : JsonConverter {
        
        public PhysicalAddressConverter() {
        }
        
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            PhysicalAddress address = value as PhysicalAddress;
            // A null value and a value of another type both fail here, with the same StringTable
            // message that IPAddressConverter uses.
            if ((address == null)) {
                throw new JsonSerializationException(StringTable.Get(2513));
            }
            // Each byte becomes one element, so a six-byte address yields six formatted parts
            // joined by five separators, and an empty address yields an empty string.
            string mackAddress = string.Join(StringTable.Get(2714), address.GetAddressBytes().Select(x => x.ToString(StringTable.Get(6077))));
            writer.WriteValue(mackAddress);
        }
        
        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer) {
            return PhysicalAddress.Parse(((string)(reader.Value)));
        }
        
        public override bool CanConvert(System.Type objectType) {
            return (objectType == typeof(PhysicalAddress));
        }
    }
}
