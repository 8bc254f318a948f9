using System.Linq;
using SympholightCore.Rdm.Model.DesignTimeModel;
using SympholightCore.ShowManagement.Persistence.RdmModel;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model.DesignTimeModel;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Xunit;

namespace Sympholight.Tests.Protocols
{
    public class RdmPriorityPersistenceTests
    {
        [Fact]
        public void OnlyPrioritiesThatDifferFromTheDefaultAreStoredAndReadBack()
        {
            var model = new RdmDesignTimeModel();
            var changed = new RdmDesignTimeDevice(0x4C55, 0x10, 0, model);
            changed.AddDesignTimePrioritySetting(new RdmDesignTimePrioritySetting(RdmElement.GetIdentifier(RdmParameterId.DmxStartAddress), RdmParameterPriority.High, model));
            changed.AddDesignTimePrioritySetting(new RdmDesignTimePrioritySetting(RdmElement.GetIdentifier(RdmParameterId.DeviceLabel), RdmParameterPriority.Default, model));
            changed.AddDesignTimePrioritySetting(new RdmDesignTimePrioritySetting(CustomRdmParameterDefinition.CUSTOM_PARAMETER_PREFIX + "0x8001.1", RdmParameterPriority.Low, model));
            var untouched = new RdmDesignTimeDevice(0x4C55, 0x11, 0, model);
            untouched.AddDesignTimePrioritySetting(new RdmDesignTimePrioritySetting(RdmElement.GetIdentifier(RdmParameterId.SensorValue), RdmParameterPriority.Default, model));
            model.SetDesignTimeDevices(new[] { changed, untouched });

            var stored = (PersistentRdmModel) new PersistentRdmModelWriter(model).SaveToPersistentModel();

            var device = Assert.Single(stored.Devices);
            Assert.Equal(0x10u, device.DeviceId);
            Assert.Equal(new[] { CustomRdmParameterDefinition.CUSTOM_PARAMETER_PREFIX + "0x8001.1", "DmxStartAddress.1" },
                device.ParameterSettings.Select(s => s.RdmElementIdentifier).OrderBy(s => s, System.StringComparer.Ordinal).ToArray());

            var loaded = new RdmDesignTimeModel();
            Assert.True(new PersistentRdmModelReader(loaded).LoadFromPersistentModel(stored));
            Assert.Equal(RdmParameterPriority.High, Assert.Single(loaded.Devices).ReadOnlyPrioritySettings["DmxStartAddress.1"].Priority);
        }
    }
}
