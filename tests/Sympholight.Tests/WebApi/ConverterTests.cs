using System;
using System.Net;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using SympholightWebApi.Infrastructure;
using Xunit;

namespace Sympholight.Tests.WebApi
{
    public class ConverterTests
    {
        [Fact]
        public void MalformedValuesAreRefusedOrEmpty()
        {
            Assert.Equal(Guid.Empty, JsonConvert.DeserializeObject<Guid>("\"no guid\"", new GuidConverter()));
            Assert.Throws<FormatException>(() => JsonConvert.DeserializeObject<IPAddress>("\"300.1.1.1\"", new IPAddressConverter()));
            Assert.Throws<FormatException>(() => JsonConvert.DeserializeObject<PhysicalAddress>("\"zz-zz\"", new PhysicalAddressConverter()));
            Assert.Equal(PhysicalAddress.Parse("00-11-22-33-44-55"), JsonConvert.DeserializeObject<PhysicalAddress>("\"00-11-22-33-44-55\"", new PhysicalAddressConverter()));

            // writing a wrong value fails with a message that is a hidden string, not in the tree
            Assert.Throws<TypeInitializationException>(() => new GuidConverter().WriteJson(new JsonTextWriter(new System.IO.StringWriter()), "x", JsonSerializer.CreateDefault()));
            Assert.Throws<TypeInitializationException>(() => new IPAddressConverter().WriteJson(new JsonTextWriter(new System.IO.StringWriter()), "x", JsonSerializer.CreateDefault()));
        }
    }
}
