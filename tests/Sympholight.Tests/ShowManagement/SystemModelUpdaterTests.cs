using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using SympholightCore.AppConfiguration;
using SympholightCore.ShowManagement.Persistence.SystemModel;
using SympholightCore.ShowManagement.Persistence.SystemModel.SystemModelUpdaters;
using SympholightCore.ShowManagement.Persistence.Updaters;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Interfaces.Dali;
using Torverex.Devices.Interfaces.Dali.Topology;
using Xunit;

namespace Sympholight.Tests.ShowManagement
{
    public class SystemModelUpdaterTests
    {
        /// <summary>
        /// The system model updaters as CoreLifetimeManager registers them, applied the way
        /// ShowFileManager applies them: the first that takes the model's type and version, until
        /// none advances it.
        /// </summary>
        private static PersistentSystemModel Update(PersistentSystemModel model, ShowSettingsContainer settings)
        {
            var updaters = new IPersistentModelUpdater[]
            {
                new PersistentSystemModelUpdaterFromModel1To2(settings),
                new PersistentSystemModelUpdaterFromModel2To3(settings),
                new RemoveNetworktypeSympholights(),
                new AddDynamicPoolUpdater(),
                new RemoveNetworktypeSympholights2(),
                new AddDaliLine3AndCopperPort3()
            };
            IPersistentModel current = model;
            while (true)
            {
                var updater = updaters.FirstOrDefault(u => u.GetPersistentModelType().IsInstanceOfType(current) && u.GetSupportedPreviousVersions().Contains(current.Version));
                if (updater == null)
                    return (PersistentSystemModel)current;
                current = updater.UpdateModel(current, new List<IPersistentModel> { current });
            }
        }

        private static PersistentSystemModel Read(string xml)
        {
            using (var reader = new StringReader(xml))
                return (PersistentSystemModel)new XmlSerializer(typeof(PersistentSystemModel)).Deserialize(reader);
        }

        /// <summary>
        /// A version 1 system model read from its file text comes out as version 7: the DALI
        /// project values move into the show settings, ballast levels turn from arc-power bytes
        /// into percent (16 scene slots and a closing -1), the DALI input's address is renamed,
        /// the ToGo USB device gets its module type and a DALI line without an input type gets
        /// "Bus".
        /// </summary>
        [Fact]
        public void ASystemModelOfVersion1IsUpdatedToVersion7()
        {
            var model = Read(
                "<PersistentSystemModel Version=\"1\" AffectedMaxValue=\"80\" IndirectPowerLevelCommand_PercentMax=\"90\">" +
                "<Devices>" +
                "<Device ID=\"" + Guid.NewGuid() + "\" Type=\"" + DaliBallastType.DaliBallast.Name + "\" Manufacturer=\"Torverex\">" +
                "<Attributes><Attribute Name=\"MaxLevel\" Value=\"254\" /><Attribute Name=\"SceneDefinition\" Value=\"0/254\" /></Attributes>" +
                "<BusInterfaces><BusInterface Name=\"" + DaliLineInputBusInterface.Type.Name + "\"><Attributes><Attribute Name=\"Address\" Value=\"5\" /></Attributes></BusInterface></BusInterfaces>" +
                "</Device>" +
                "<Device ID=\"" + Guid.NewGuid() + "\" Type=\"TorverexToGoUsbDevice\" Manufacturer=\"TORVEREX\"><Attributes /><BusInterfaces /></Device>" +
                "</Devices>" +
                "<BusConnections><BusConnection ID=\"" + Guid.NewGuid() + "\" Type=\"DaliLineBus\"><Attributes /><BusRoles /></BusConnection></BusConnections>" +
                "</PersistentSystemModel>");
            var settings = new ShowSettingsContainer();

            var updated = Update(model, settings);

            Assert.Equal(7, updated.Version);
            Assert.True(settings.TryGetValue("AffectedMaxValue", out string affectedMax));
            Assert.Equal("80", affectedMax);
            Assert.True(settings.TryGetValue("IndirectPowerLevelCommand_PercentMax", out string indirect));
            Assert.Equal("90", indirect);

            var ballast = updated.Devices[0];
            Assert.Equal(100, double.Parse(ballast.Attributes[0].Value, CultureInfo.InvariantCulture), 6);
            var scenes = ballast.Attributes[1].Value.Split('/').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            Assert.Equal(17, scenes.Length);
            Assert.Equal(0, scenes[0]);
            Assert.Equal(100, scenes[1], 6);
            Assert.All(scenes.Skip(2), level => Assert.Equal(-1, level));
            Assert.Equal("RelativeAddress", ballast.BusInterfaces[0].Attributes[0].Name);
            Assert.Equal("5", ballast.BusInterfaces[0].Attributes[0].Value);

            Assert.Equal("ProtocolTorverexToGoUsbDeviceModuleDevice", updated.Devices[1].Type);
            var lineInputType = Assert.Single(updated.BusConnections[0].Attributes);
            Assert.Equal(DaliLineBus.IdentifierLineInputType, lineInputType.Name);
            Assert.Equal("Bus", lineInputType.Value);
        }

        /// <summary>
        /// A ballast level listed after the scene definition is turned into percent as well.
        /// </summary>
        [Fact]
        public void ABallastLevelAfterTheSceneDefinitionIsUpdatedToo()
        {
            var model = Read(
                "<PersistentSystemModel Version=\"1\"><Devices>" +
                "<Device ID=\"" + Guid.NewGuid() + "\" Type=\"" + DaliBallastType.DaliBallast.Name + "\" Manufacturer=\"Torverex\">" +
                "<Attributes><Attribute Name=\"SceneDefinition\" Value=\"0/254\" /><Attribute Name=\"MaxLevel\" Value=\"254\" /></Attributes><BusInterfaces />" +
                "</Device>" +
                "</Devices><BusConnections /></PersistentSystemModel>");

            var updated = Update(model, new ShowSettingsContainer());

            Assert.Equal(100, double.Parse(updated.Devices[0].Attributes[1].Value, CultureInfo.InvariantCulture), 6);
        }

        /// <summary>
        /// A version 1 system model with no project-wide DALI values (no other attributes on the
        /// model) and no devices is updated all the same.
        /// </summary>
        [Fact]
        public void ASystemModelOfVersion1WithoutDaliValuesIsUpdated()
        {
            var model = Read("<PersistentSystemModel Version=\"1\"><Devices /><BusConnections /></PersistentSystemModel>");
            var settings = new ShowSettingsContainer();

            var updated = Update(model, settings);

            Assert.Equal(7, updated.Version);
            Assert.Empty(settings.ShowSettings);
        }
    }
}
