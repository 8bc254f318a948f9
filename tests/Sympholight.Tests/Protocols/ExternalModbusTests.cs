using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using SympholightCore.Modbus;
using SympholightCore.ShowManagement.Persistence;
using Torverex.Contracts.Internal.Content;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Contracts.Internal.ShowManagement.Persistence.FixtureLibrary;
using Torverex.Controllers.DeviceManagement;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.Modbus.Topology;
using Torverex.Devices.Interfaces.Serial;
using Torverex.Devices.Interfaces.Serial.Topology;
using Torverex.DistributedData;
using Torverex.Modbus.Devices;
using Torverex.Scripting.Compatibility;
using Xunit;

namespace Sympholight.Tests.Protocols
{
    public class ExternalModbusTests
    {
        /// <summary>The show file manager's events only (test double).</summary>
        private sealed class NoShows : IShowFileManager
        {
            public event EventHandler FixtureLibraryImported { add { } remove { } }
            public event EventHandler PrepareLoad { add { } remove { } }
            public event EventHandler FinishLoad { add { } remove { } }
            public event EventHandler MediaImported { add { } remove { } }
            public event EventHandler PatchImported { add { } remove { } }
            public event CancelEventHandler ShowCreating { add { } remove { } }
            public event EventHandler ShowLoaded { add { } remove { } }
            public event CancelEventHandler ShowOpening { add { } remove { } }
            public event EventHandler ShowSaved { add { } remove { } }
            public string AutoSaveDirectory => null;
            public bool IsMigratedShow => false;
            public IFixtureLibraryManager LibraryManager => null;
            public Guid ShowId => Guid.Empty;
            public string ShowName => null;
            public Guid ShowSavedId => Guid.Empty;
            public DateTime ShowSaveTimestamp => DateTime.MinValue;
            public void CreateNewShow(bool deleteAutoLoadShow = true) { }
            public void FinishImport() { }
            public uint GetShowSessionId() => 0;
            public IList<IMediaLibraryImageItemInternal> GetUsedMediaItems() => null;
            public LoadShowResult LoadFromFile(string filePath) => default(LoadShowResult);
            public LoadShowResult LoadFromStream(Stream stream, bool isShowWithMedia, bool isPatchOnly, string filePath) => default(LoadShowResult);
            public void PrepareForImport() { }
            public void RegisterModel(IEditableModel model) { }
            public void RegisterModelObserver(IModelObserver modelObserver) { }
            public void RegisterModelReader(IPersistentModelReader modelReader) { }
            public void RegisterModelUpdater(IPersistentModelUpdater modelUpdater) { }
            public void RegisterModelWriter(IPersistentModelWriter modelWriter) { }
            public void RegisterShowUpdater(IShowFileUpdater showUpdater) { }
            public bool ReloadShow() => false;
            public bool SaveToStream(Stream stream, bool includeMedia, bool resetShowMigration, IList<object> additionalObjects = null, IList<IEditableModel> modelsToInclude = null, string showFileName = null) => false;
            public void UnregisterModelObserver(IModelObserver modelObserver) { }
            public LoadShowResult ImportPatch(IPersistentShowFile persistentShowFileContent) => default(LoadShowResult);
            public bool UpdatePersistentTemplateModelVersion(int expectedPersistentModelVersion, Type expectedPersistentModelType, ref IPersistentModel persistentModel) => false;
        }

        [Fact]
        public void AModbusDeviceOfTheShowBecomesADeviceOfTheModbusManager()
        {
            var pool = new InstanceRepositoryPool();
            var configured = new ConfiguredDeviceRepository(pool, new FunctionRepository[0]);
            var systemModel = new SystemModel();
            var devices = new DevicesManager(systemModel, configured, new ManagedLiveDeviceRepository(pool, configured, new FunctionRepository[0]));
            using (var serialInterfaces = new SerialInterfaceRepository(devices, new FunctionalInterfaceProvider()))
            using (var modbus = new ExternalModbusManager(new NoShows(), devices, systemModel, serialInterfaces))
            {
                var added = new List<ExternalModbusDevice>();
                modbus.ModbusDeviceAdded += (sender, e) => added.Add(e.ModbusDevice);
                var device = systemModel.Create(SerialRs485EndpointTypes.SerialModbusDevice, Guid.NewGuid());

                var external = Assert.Single(added);
                Assert.Same(external, modbus.GetModbusDevice(device.ID));
                // no configuration yet: nothing to poll
                Assert.Null(external.ModbusDevice);

                var generic = device.FindSoleInterface(ModbusBusGenericInterface.Type);
                device.FindSoleInterface(ModbusBusSerialInterface.Type).GetAttribute(ModbusBusSerialInterface.AttributeBusId).Value = 7;
                generic.GetAttribute(ModbusBusGenericInterface.AttributeConfigId).Value = modbus.DeviceConfigs[0].Id;
                generic.GetAttribute(ModbusBusGenericInterface.AttributeActive).Value = true;

                var serialDevice = Assert.IsAssignableFrom<ISerialModbusDevice>(external.ModbusDevice);
                Assert.Equal(7, serialDevice.BusId);
                Assert.True(serialDevice.IsActive);

                systemModel.Delete(new[] { device });
                Assert.Null(modbus.GetModbusDevice(device.ID));
            }
        }
    }
}
