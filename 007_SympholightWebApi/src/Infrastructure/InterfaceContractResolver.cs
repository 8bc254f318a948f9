/*
 * Restricts serialization to the members of TInterface. CreateProperties ignores the concrete type
 * it is given and builds the property list from TInterface, so members declared only on the
 * concrete class never appear in the JSON.
 */
namespace SympholightWebApi.Infrastructure {
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using System;
    using System.Collections.Generic;
    
    
    public class InterfaceContractResolver<TInterface> : DefaultContractResolver where TInterface : class {
        
        public InterfaceContractResolver() {
        }
        
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization) {
            IList<JsonProperty> properties = base.CreateProperties(typeof(TInterface), memberSerialization);
            return properties;
        }
    }
}
