using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using SympholightCore.AppConfiguration;
using SympholightCore.AppConfiguration.Overrides;
using SympholightCore.Cooperation;
using SympholightCore.Cooperation.Management;
using SympholightCore.Cooperation.DataSynchronization.Handler.FeatureHandler;
using SympholightCore.Cooperation.Model;
using SympholightCore.ENet.Management;
using SympholightCore.Scripting.Model;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.Workflow.Engine;
using Sympholight.Tests.Devices;
using Torverex.Base;
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;
using Torverex.Contracts.Internal;
using Torverex.Controllers.DeviceManagement;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Rdm.Model.DesignTimeModel;
using Torverex.Devices.Repository;
using Torverex.DistributedData;
using Torverex.EDmx;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.Scripting.Compatibility;
using Torverex.Sympholight.EDmx;
using MelleVio.Management.Cooperation.Devices.ENet.ENetSympholightEndpoint;
using Xunit;

namespace Sympholight.Tests.Cooperation
{
    /// <summary>
    /// Two instances of the program in one show, each with its own ENet manager on its own
    /// address of a veth adapter of this machine (addresses from Devices/standin-network.settings):
    /// they find each other over ENet, one takes over the other's engine start time, and the
    /// values of synchronized runtime properties are the same on both.
    /// </summary>
    [Collection(Workflow.WorkflowEngineCollection.Name)]
    public sealed class TimeSynchronizationTests : IDisposable
    {
        private static int counter;
        private readonly string root = Path.Combine(Path.GetTempPath(), "SympholightCooperation" + Guid.NewGuid().ToString("N"));
        private readonly string adapter;

        public TimeSynchronizationTests()
        {
            Directory.CreateDirectory(root);
            SympholightInitialization.Initialize();
            IoC.BootstrapApplication();
            var id = Process.GetCurrentProcess().Id % 100000 + "x" + Interlocked.Increment(ref counter);
            adapter = "sltk" + id;
            Ip($"link add {adapter} type veth peer name sltl{id}");
        }

        public void Dispose()
        {
            Ip("link del " + adapter);
            IoC.Dispose();
            Directory.Delete(root, true);
        }

        private static void Ip(string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo("ip", arguments) { UseShellExecute = false, RedirectStandardError = true }))
            {
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("ip " + arguments + ": " + error);
            }
        }

        /// <summary>
        /// One instance as the program's container joins it (SympholightCoreModule.RegisterENet).
        /// </summary>
        private sealed class Instance : IDisposable
        {
            internal readonly SympholightConfiguration Configuration = new SympholightConfiguration { InstanceId = Guid.NewGuid(), CooperationEnabled = true };
            internal readonly EngineCore Engine = new EngineCore(new DesignTimeContent("Content"));
            internal readonly CooperationManager Cooperation;
            internal readonly InstancesManager Instances;
            internal readonly ENetManager ENet;
            private readonly LiveDeviceTracker tracker;

            internal Instance(string root)
            {
                var pool = new InstanceRepositoryPool();
                var systemModel = new SystemModel();
                var models = new ModelLifetimeManager(systemModel, new RdmDesignTimeModel(), new ScriptModel(), new LayoutModel(),
                    new ArtNetUniverseRepositorySympholight(pool), new StreamingAcnUniverseRepositorySympholight(pool), new SequenceRepositorySympholight(pool), false);
                Directory.CreateDirectory(root);
                var pathHelper = new PathHelper(root, root, root);
                var mediaManager = new MediaManager(pathHelper);
                var platform = new PlatformFeaturesPi();
                var scheduler = new WorkflowScheduler();
                var dateTime = new DateTimeProvider(Configuration);
                var showFileManager = new ShowFileManager(models, pathHelper, models.DesignTimeContent, new PackageManager(mediaManager), mediaManager,
                    dateTime, platform, scheduler, new RuntimeWorkflowModel(scheduler, platform), null);
                var configured = new ConfiguredDeviceRepository(pool, new FunctionRepository[0]);
                var devicesManager = new DevicesManager(systemModel, configured, new ManagedLiveDeviceRepository(pool, configured, new FunctionRepository[0]));
                var model = new CooperationModel { InstanceUid = Configuration.InstanceId };
                Cooperation = new CooperationManager(model);
                Instances = new InstancesManager(model, Cooperation);
                ENet = new ENetManager(Configuration, SympholightHardwareBase.PC, devicesManager, showFileManager, new RemoteInstanceManager(),
                    Cooperation, Engine, new A.ControllerTemperatureProvider(), null, dateTime, platform);
                Cooperation.InjectDependencies(Engine, ENet, devicesManager, Instances, showFileManager, new CooperationModule(), Configuration, systemModel);
                tracker = new LiveDeviceTracker(ENet, devicesManager, Instances, Configuration);
                tracker.Start();
            }

            /// <summary>
            /// The other instance, once found on ENet, is added to this instance's show as the
            /// user adds it (its entry's IsShowElement).
            /// </summary>
            internal void AddFoundInstanceToShow()
            {
                FoundInstance().IsShowElement = true;
            }

            internal ManagedCooperationDevice FoundInstance()
            {
                var watch = Stopwatch.StartNew();
                ManagedCooperationDevice found;
                while ((found = Instances.GetSympholightInstances().FirstOrDefault(i => !i.IsSelf && i.IsOnline)) == null && watch.ElapsedMilliseconds < 10000)
                    Thread.Sleep(100);
                Assert.True(found != null, "the other instance was not found on ENet");
                return found;
            }

            internal void Enable(IPAddress own)
            {
                ENet.InterfaceFilter = NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses)
                    .Select(a => a.Address).Where(a => a.AddressFamily == AddressFamily.InterNetwork && !a.Equals(own)).Select(a => a.ToString()).ToArray();
                ENet.Enable();
                Assert.Equal(new[] { own }, ENet.LocalIPsWithEnet.ToArray());
            }

            public void Dispose()
            {
                tracker.Stop();
                ENet.Disable();
                Cooperation.Dispose();
                Engine.Stop();
            }
        }

        /// <summary>
        /// Two addresses of this process's own /24 on the veth adapter, which is then up.
        /// </summary>
        private Func<int, IPAddress> SetUpAddresses()
        {
            var settings = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Devices", "standin-network.settings"))
                .Where(l => l.StartsWith("subnetRange=")).Select(l => l.Substring("subnetRange=".Length).Trim()).Single();
            var range = (Environment.GetEnvironmentVariable("SYMPHOLIGHT_STANDIN_SUBNET_RANGE") ?? settings).Split('/');
            var start = IPAddress.Parse(range[0]).GetAddressBytes();
            // The second /24 of this process's pair (the first is the stand-in network's).
            var subnet = ((long) start[0] << 24 | (long) start[1] << 16 | (long) start[2] << 8) + Process.GetCurrentProcess().Id % ((1L << (32 - int.Parse(range[1]))) / 512) * 512 + 256;
            Func<int, IPAddress> address = host => new IPAddress(new[] { (byte) (subnet >> 24), (byte) (subnet >> 16), (byte) (subnet >> 8), (byte) host });
            Ip($"addr add {address(1)}/24 dev {adapter}");
            Ip($"addr add {address(2)}/24 dev {adapter}");
            Ip($"link set {adapter} up");
            Ip($"link set sltl{adapter.Substring(4)} up");
            Thread.Sleep(200);
            return address;
        }

        [Fact]
        public void OneInstanceBecomesTheTimeMasterAndTheOtherTakesOverItsEngineStart()
        {
            var address = SetUpAddresses();
            using (var first = new Instance(Path.Combine(root, "first")))
            using (var second = new Instance(Path.Combine(root, "second")))
            {
                first.Engine.Start();
                Thread.Sleep(100);
                second.Engine.Start();
                var firstStart = first.Engine.StartTime;
                var secondStart = second.Engine.StartTime;
                first.Enable(address(1));
                second.Enable(address(2));
                first.AddFoundInstanceToShow();
                second.AddFoundInstanceToShow();

                // The instance whose id hashes lower asks the other for its time.
                var follower = first.Configuration.InstanceId.GetHashCode() < second.Configuration.InstanceId.GetHashCode() ? first : second;
                var master = follower == first ? second : first;
                var masterStart = master == first ? firstStart : secondStart;
                var watch = Stopwatch.StartNew();
                while (follower.Cooperation.MasterClockDistance != 1 && watch.ElapsedMilliseconds < 20000)
                    Thread.Sleep(100);

                Assert.Equal(1, follower.Cooperation.MasterClockDistance);
                Assert.Equal(0, master.Cooperation.MasterClockDistance);
                Assert.Equal(masterStart, master.Engine.StartTime);
                // t0 of the master, less half a round trip on this machine (well under the 100 ms between the two starts).
                Assert.InRange(follower.Engine.StartTime, masterStart - 500000, masterStart + 500000);
            }
        }

        [Fact]
        public void EachInstanceLearnsTheOtherFromTheKnownInstancesExchange()
        {
            var address = SetUpAddresses();
            using (var first = new Instance(Path.Combine(root, "first")))
            using (var second = new Instance(Path.Combine(root, "second")))
            {
                first.Enable(address(1));
                second.Enable(address(2));
                // Both are added at once: each asks the other once, on the other's next device info.
                var foundByFirst = first.FoundInstance();
                var foundBySecond = second.FoundInstance();
                foundByFirst.IsShowElement = true;
                foundBySecond.IsShowElement = true;

                Func<Instance, Guid[]> known = i => i.Cooperation.CooperationManagement.DistributionProvider.DistributedInstanceUids.ToArray();
                SpinWait.SpinUntil(() => known(first).Length > 0 && known(second).Length > 0, 20000);

                Assert.Equal(new[] { second.Configuration.InstanceId }, known(first));
                Assert.Equal(new[] { first.Configuration.InstanceId }, known(second));
            }
        }

        /// <summary>
        /// A show object with a runtime property marked as synchronized.
        /// </summary>
        private static readonly ContentObjectPropertyDescriptor SynchronizedLevel = new FloatPropertyDescriptor("Level", "Level", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0f, "A level all instances share.")
            .AddAttributes(new ContentObjectPropertySynchronizedAttribute());

        private static readonly ContentClass SynchronizedClass = new ContentClass("CooperationTestLevel", "Cooperation Test Level", "A level all instances share.", new[] { SynchronizedLevel }, null);

        private sealed class SynchronizedLevelFactory : ContentObjectFactory
        {
            internal SynchronizedLevelFactory() : base(new ContentObjectType(SynchronizedClass.DisplayName, SynchronizedClass.Identifier, SynchronizedClass))
            {
            }

            public override RuntimeContentObject CreateInstance(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
                => new RuntimeContentObject(owner, ManufacturedType, id, designTimeObjectIdentificator);
        }

        /// <summary>
        /// The synchronized property of the show object with this id (the same show on every
        /// instance).
        /// </summary>
        private static RuntimeProperty Level(Instance instance, Guid id)
        {
            var factory = new SynchronizedLevelFactory();
            instance.Engine.RuntimeContent.Register(factory);
            instance.Engine.RuntimeContent.DesignTimeContent.CreateObject(factory.ManufacturedType, id);
            return instance.Engine.RuntimeContent.GetInstance(id, true).FindPropertyByIdentifier("Level");
        }

        private static ENetSympholightDataSynchronizationHandlerBase Handler(Instance instance)
            => (ENetSympholightDataSynchronizationHandlerBase) instance.Cooperation.DataSynchronization.GetStoreByModelType(FeatureHandlerType.RuntimeProperty);

        [Fact]
        public void ASynchronizedPropertySetOnOneInstanceTakesTheValueOnTheOther()
        {
            var address = SetUpAddresses();
            using (var first = new Instance(Path.Combine(root, "first")))
            using (var second = new Instance(Path.Combine(root, "second")))
            {
                var id = Guid.NewGuid();
                var firstLevel = Level(first, id);
                var secondLevel = Level(second, id);
                first.Engine.Start();
                second.Engine.Start();
                first.Enable(address(1));
                second.Enable(address(2));
                first.AddFoundInstanceToShow();
                second.AddFoundInstanceToShow();

                // once the two agree on the master of the runtime properties, either side's change
                // is applied on both
                Assert.True(SpinWait.SpinUntil(() => Handler(first).MasterId != Guid.Empty && Handler(first).MasterId == Handler(second).MasterId
                    && (Handler(first).CurrentRole is ENetSympholightDataSynchronizationHandlerSlave) != (Handler(second).CurrentRole is ENetSympholightDataSynchronizationHandlerSlave), 20000), "no common master");
                var slave = Handler(first).MasterId == first.Configuration.InstanceId ? secondLevel : firstLevel;
                var master = slave == firstLevel ? secondLevel : firstLevel;

                slave.TryParse("42");
                Assert.True(SpinWait.SpinUntil(() => master.GetTextValue() == slave.GetTextValue(), 10000), "the master did not take the slave's value");
                master.TryParse("17");
                Assert.True(SpinWait.SpinUntil(() => slave.GetTextValue() == master.GetTextValue(), 10000), "the slave did not take the master's value");
            }
        }

        [Fact]
        public void AnInstanceThatJoinsLaterTakesOverTheSynchronizedValuesOfTheOther()
        {
            var address = SetUpAddresses();
            using (var first = new Instance(Path.Combine(root, "first")))
            using (var second = new Instance(Path.Combine(root, "second")))
            {
                var id = Guid.NewGuid();
                var firstLevel = Level(first, id);
                var secondLevel = Level(second, id);
                first.Engine.Start();
                second.Engine.Start();
                // alone, the first instance is its own master and applies its change by itself
                Assert.True(SpinWait.SpinUntil(() => Handler(first).CurrentRole is ENetSympholightDataSynchronizationHandlerMaster, 5000), "no master alone");
                firstLevel.TryParse("42");
                Assert.True(SpinWait.SpinUntil(() => Handler(first).Revision == 1, 5000), "the change was not applied alone");

                first.Enable(address(1));
                second.Enable(address(2));
                first.AddFoundInstanceToShow();
                second.AddFoundInstanceToShow();

                // the newer data wins the election: the second instance recovers the first's model
                Assert.True(SpinWait.SpinUntil(() => secondLevel.GetTextValue() == "42", 20000), "the joining instance did not take over the value");
                Assert.Equal(first.Configuration.InstanceId, Handler(second).MasterId);
                Assert.Equal("42", firstLevel.GetTextValue());
            }
        }
    }
}
