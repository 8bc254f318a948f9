using System.Collections.Generic;
using SympholightCore.DaliSL;
using Torverex.Contracts.Dali;
using Torverex.Dali;
using Xunit;

namespace Sympholight.Tests.Protocols
{
    public class DaliConfigurationTests
    {
        [Fact]
        public void AnInputConfigurationKeepsTheSettingsOfItsInstancesAndItsMemoryBanks()
        {
            var configuration = new DaliInputConfiguration(new[] { InputInstanceTypes.PushButton, InputInstanceTypes.LightSensor });
            var properties = ((IDaliDeviceConfigurationInternal) configuration).Properties;

            Assert.True(configuration.SetPushButtonEventFilter(0, true, false, true, false, false, false, false, true));
            Assert.Equal(1u + 4u + 128u, properties[DaliDevicePropertyIds.CreatePropIdInpInstancePrefix(0) + DaliDevicePropertyIds.PropIdInpInstanceEventFilter]);
            // the poll rate is given in seconds and kept in milliseconds
            Assert.True(configuration.SetInstanceValueRefreshRate(1, 5));
            Assert.Equal(5000u, properties[DaliDevicePropertyIds.CreatePropIdInpInstancePrefix(1) + DaliDevicePropertyIds.PropIdInpInstanceValuePollRateInMs]);
            // a setting of another instance type, or of an instance the device does not have
            Assert.False(configuration.SetLightSensorHysteresis(0, 3));
            Assert.False(configuration.SetPushButtonShortTimer(2, 3));
            Assert.Equal(DaliDeviceTypes.Input, configuration.DeviceType);

            Assert.False(configuration.CreateMemoryBank(0));
            Assert.True(configuration.CreateMemoryBank(9));
            configuration.GetMemoryBank(9).SetValue(1, 200);
            configuration.GetMemoryBank(9).SetValue(0, 10);
            configuration.AssignMemoryBanks();
            Assert.True(DaliMemoryBanksScriptEnDeCoder.ScriptToMemoryBanks((string) properties[DaliDevicePropertyIds.PropIdMemoryBanks], out var banks));
            Assert.Equal(new Dictionary<byte, byte> { { 0, 10 }, { 1, 200 } }, banks[9]);
        }

        [Fact]
        public void AMemoryBankScriptIsReadAsTheUserWritesIt()
        {
            const string script = "<DaliMemoryBanks>\n  <MemoryBank Bank=\"16\">\n    <Assignment Location = \"2\" Value=\"1\" />\n    <Assignment Location = \"3\" Value=\"17\" />\n  </MemoryBank>\n</DaliMemoryBanks>";
            Assert.True(DaliMemoryBanksScriptEnDeCoder.ScriptToMemoryBanks(script, out var banks));
            Assert.Equal(new Dictionary<byte, byte> { { 2, 1 }, { 3, 17 } }, banks[16]);

            Assert.False(DaliMemoryBanksScriptEnDeCoder.ScriptToMemoryBanks(script.Replace("17", "256"), out banks));
            Assert.Null(banks);
            Assert.False(DaliMemoryBanksScriptEnDeCoder.ScriptToMemoryBanks("<DaliMemoryBanks>... add more configuration here ...<MemoryBank Bank=\"1\">", out _));
        }
    }
}
