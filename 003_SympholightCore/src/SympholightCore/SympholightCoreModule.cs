/*
 * An Autofac module that wires the core services into one container, mostly as single instances
 * that every consumer shares. Load runs a fixed series of grouped registration methods and finally
 * registers the assembly's marked singleton services. Services are built on first resolve.
 * Activation handlers then start engines, inject late dependencies or hand instances to
 * CoreLifetimeManager, so resolving one service can build and start several others. Some platform
 * choices happen when a service is first resolved (IPlatformFeatures), and others once, while the
 * module loads (the scripting assemblies provider).
 */
using Autofac;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using Torverex.Base;
using Torverex.Base.Data;
using Torverex.Base.Logging;
using Torverex.Base.Protection;
using Torverex.Base.SingleInstance;
using Torverex.Base.Utils;
using Torverex.Content.MediaLibrary;
using Torverex.Contracts;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Controllers.Temperature;
using Torverex.Contracts.Internal.Engine;
using Torverex.Contracts.Internal.KeyValueStore;
using Torverex.Contracts.Internal.Logging;
using Torverex.Contracts.Internal.RdmCommand;
using Torverex.Contracts.Internal.Scripting;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Contracts.Internal.Threading;
using Torverex.Contracts.Providers;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Rdm.Model.DesignTimeModel;
using Torverex.Devices.Repository;
using SympholightCore.ENet.Management;
using Torverex.Fundamentals.DependencyInjection;
using Torverex.OldRenderEngine.Dmx;
using Torverex.OldRenderEngine.Repository;
using Torverex.Scripting.Compatibility;
using Torverex.Sympholight.EDmx;
using Torverex.EDmx;
using SympholightCore.AppConfiguration;
using SympholightCore.AppConfiguration.Overrides;
using SympholightCore.DaliSL;
using SympholightCore.Scripting.Management;
using SympholightCore.Scripting.Model;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence.LayoutImExPort;
using SympholightCore.Workflow;
using SympholightCore.Workflow.Blocks.Rdm.PersistentCommand;
using SympholightCore.Workflow.Engine;

namespace SympholightCore
{
   public class SympholightCoreModule : Module
   {
      protected override void Load(ContainerBuilder builder)
      {
         base.Load(builder);
         // Order matters where two registrations expose the same service. Autofac then returns the
         // last one for a single resolve and all of them for an IEnumerable resolve.
         RegisterScripting(builder);
         RegisterClocking(builder);
         RegisterConfiguration(builder);
         RegisterIo(builder);
         RegisterControllerAccess(builder);
         RegisterENet(builder);
         RegisterShowManagement(builder);
         RegisterDali(builder);
         RegisterWorkflow(builder);
         RegisterStreaming(builder);
         RegisterRepositories(builder);
         RegisterRendering(builder);
         // The classes marked as singleton services (device layer, distributed data).
         builder.RegisterSingletonServices(ThisAssembly);
      }

      #region register

      private static void RegisterScripting(ContainerBuilder builder)
      {
         // One ScriptModel instance serves both interfaces, so scripting consumers and model
         // consumers see the same state.
         builder.RegisterType<ScriptModel>().
            As<IScriptModel, IScripting>().
            SingleInstance();
      }

      private static void RegisterClocking(ContainerBuilder builder)
      {
         // Shared clock instance, injected below into ENetManager and ShowFileManager.
         builder.RegisterType<DateTimeProvider>().
            As<IDateTimeProvider>().
            SingleInstance();
      }

      private static void RegisterConfiguration(ContainerBuilder builder)
      {
         // Built explicitly from three resolved services. ISystemModel here is the same
         // SystemModel singleton that RegisterControllerAccess registers under its concrete type.
         builder.Register(e => new LayoutImExPorter(
            e.Resolve<LayoutModel>(),
            e.Resolve<ISystemModel>(),
            e.Resolve<IDevicesManager>())).
            As<LayoutImExPorter>().SingleInstance();
         // PathHelper takes its three strings as named parameters at resolve time. A caller must
         // pass "LocalAppRoot", "RoamingAppRoot" and "CommonAppRoot" on the first resolve,
         // because as a singleton the instance built then is reused.
         builder.Register((e, x) => new PathHelper(
            x.Named<string>("LocalAppRoot"),
            x.Named<string>("RoamingAppRoot"),
            x.Named<string>("CommonAppRoot"))).
            As<IPathHelper>().
            SingleInstance();
         // One instance backs both the internal and the public configuration interface, so values
         // such as InstanceId and Name read through either one match.
         builder.RegisterType<SympholightConfiguration>().
            As<ISympholightConfigurationInternal, ISympholightConfiguration>().
            SingleInstance();
         builder.RegisterType<SympholightConfigurationBuilder>().
            As<ISympholightConfigurationBuilder>().
            SingleInstance();
         builder.RegisterType<UserAuthorization>().
            As<IUserAuthorization>().
            SingleInstance();
         builder.RegisterType<SympholightCore.UserAccess.UserStorage>().
            As<Torverex.Contracts.UserAccess.IUserStorage>().
            SingleInstance();
         builder.RegisterType<SympholightCore.UserAccess.UserJobs>().
            As<Torverex.Contracts.Internal.UserAccess.IUserJobs>().
            SingleInstance();
         builder.RegisterType<SympholightCore.UserAccess.UserJobFactory>().
            As<Torverex.Contracts.Internal.UserAccess.IUserJobFactory>().
            SingleInstance();
         // OnActivating runs Configure before the instance reaches whoever first requested
         // ILogConfiguration, so no consumer sees an unconfigured logger setup.
         builder.Register(e => new LogConfiguration(
            e.Resolve<IPlatformInformation>(), 
            e.Resolve<ISympholightConfigurationInternal>(), 
            e.Resolve<ILogAccessProvider>(), 
            e.Resolve<ILogAccessProviderInternal>())).
            As<ILogConfiguration>().
            SingleInstance().
            OnActivating(e => e.Instance.Configure());
         // Both log access interfaces resolve to this single instance, so LogConfiguration
         // receives the same object twice.
         builder.RegisterType<LogAccessProvider>().
            As<ILogAccessProvider, ILogAccessProviderInternal>().
            SingleInstance();
         builder.RegisterType<SingleInstanceControl>().
            As<ISingleInstanceControl>().
            SingleInstance();
         builder.RegisterType<ProtectionService>().
            As<IProtectionService>().
            SingleInstance();
         // Registered only under its concrete type, so it can be resolved only as ServiceRunner.
         builder.RegisterType<ServiceRunner>().
            AsSelf().
            SingleInstance();
         builder.RegisterType<Torverex.Devices.DirectXCapsUi>().
            As<Torverex.Devices.IDirectXCapsUi>().
            SingleInstance();
         // The global:: prefix makes License bind to the root namespace instead of a nested one.
         // The single instance is exposed under two ILicenseManager interfaces from different
         // namespaces.
         builder.RegisterType<global::License.LicenseManager>().
            As<global::License.Contracts.ILicenseManager, Torverex.License.Contracts.Internal.ILicenseManager>().
            SingleInstance();
      }

      private static void RegisterIo(ContainerBuilder builder)
      {
         // The platform check runs on the first resolve only; the chosen implementation is then
         // cached as the singleton.
         builder.Register<IPlatformFeatures>(e =>
         {
             var os = Environment.OSVersion;
             switch (os.Platform)
             {
                 case PlatformID.Win32NT:
                     // On Windows this resolves IApplicationUpdate, whose activation also resolves
                     // CoreLifetimeManager. The first IPlatformFeatures resolve there therefore
                     // builds that manager too.
                     return new PlatformFeaturesWindows(
                         e.Resolve<IApplicationUpdate>(), 
                         e.Resolve<ISynchronizationTarget>(), 
                         e.Resolve<IPathHelper>());
                 case PlatformID.Unix:
                     {
                         var hardwareBase = e.Resolve<IPlatformInformation>().HardwareBase;
                         // On Unix only the UEmbedded hardware base gets the client variant; every
                         // other hardware base gets the Pi variant.
                         if (hardwareBase == SympholightHardwareBase.UEmbedded)
                         {
                             return new PlatformFeaturesClient();
                         }
                         return new PlatformFeaturesPi();
                     }
                 default:
                     // Any other PlatformID value also falls back to the Pi variant.
                     return new PlatformFeaturesPi();
             }
         }).
            As<IPlatformFeatures>().SingleInstance();
      }

      private static void RegisterControllerAccess(ContainerBuilder builder)
      {
         // Registered under its own type only. The last argument is true unless the hardware base
         // carries the Embedded flag bits. HasFlag tests bits, so any value that contains all of
         // Embedded's bits also yields false.
         builder.Register((e, x) => new ModelLifetimeManager(
            e.Resolve<SystemModel>(),
            e.Resolve<RdmDesignTimeModel>(),
            e.Resolve<IScriptModel>(),
            e.Resolve<LayoutModel>(),
            e.Resolve<ArtNetUniverseRepositorySympholight>(),
            e.Resolve<StreamingAcnUniverseRepositorySympholight>(),
            e.Resolve<SequenceRepositorySympholight>(),
            !e.Resolve<IPlatformInformation>().HardwareBase.HasFlag(SympholightHardwareBase.Embedded))).
            SingleInstance();
         // CoreLifetimeManager is assigned as a property after construction, so it is not yet set
         // while the constructor runs.
         builder.Register((e, x) => new ApplicationUpdate(
            e.Resolve<ISympholightFrontend>())).
            As<IApplicationUpdate>().
            SingleInstance().
            OnActivated(e => e.Instance.CoreLifetimeManager = e.Context.Resolve<CoreLifetimeManager>());
         // AsSelf plus the interface on one singleton means both lookups return the same
         // SystemModel.
         builder.RegisterType<SystemModel>().
            AsSelf().
            As<ISystemModel>().
            SingleInstance();
         // Both readers register as ITemperatureReader. A single resolve of that interface yields
         // the secondary reader (the last registration), while IEnumerable yields both.
         builder.RegisterType<PrimaryTemperatureReader>().
            AsSelf().
            As<ITemperatureReader>().
            SingleInstance();
         builder.RegisterType<SecondaryTemperatureReader>().
            AsSelf().
            As<ITemperatureReader>().
            SingleInstance();
         builder.RegisterType<A.ControllerTemperatureProvider>().
            As<IControllerTemperatureProvider>().
            SingleInstance().
            OnActivated(e =>
            {
               // The provider receives the two reader singletons, primary first, right after it is
               // activated.
               e.Instance.RegisterTemperatureReader(e.Context.Resolve<PrimaryTemperatureReader>());
               e.Instance.RegisterTemperatureReader(e.Context.Resolve<SecondaryTemperatureReader>());
            });
         // The engine is taken from CoreLifetimeManager.Engine at construction, so resolving
         // ISystemInformation also builds CoreLifetimeManager. The hardware base is passed as a
         // value and stays fixed.
         builder.Register(e => new SystemInformation(
            e.Resolve<IPlatformFeatures>(),
            e.Resolve<ISympholightConfigurationInternal>(),
            e.Resolve<IPlatformInformation>().HardwareBase,
            e.Resolve<IENetSympholightDataProvider>(),
            e.Resolve<CoreLifetimeManager>().Engine,
            e.Resolve<IPathHelper>())).
            As<ISystemInformation>().
            SingleInstance();
      }
      private static void RegisterENet(ContainerBuilder builder)
      {
         // The ENet manager finds controllers and other instances; the cooperation manager gets
         // its dependencies once the ENet manager exists (each needs the other). The instance
         // selection source exists on the embedded hardware only.
         builder.RegisterType<Cooperation.Model.CooperationModel>().
            AsSelf().
            OnActivated(e => e.Instance.InstanceUid = e.Context.Resolve<ISympholightConfigurationInternal>().InstanceId).
            SingleInstance();
         // Receives only the shared CooperationModel at construction. InstancesManager gets the
         // same model and the same manager instance.
         builder.Register(e => new Cooperation.Management.CooperationManager(e.Resolve<Cooperation.Model.CooperationModel>())).
            AsSelf().
            SingleInstance();
         builder.Register(e => new Cooperation.InstancesManager(
            e.Resolve<Cooperation.Model.CooperationModel>(),
            e.Resolve<Cooperation.Management.CooperationManager>())).
            AsSelf().
            SingleInstance();
         // The cast assumes IShowFileManager resolves to a ShowFileManager, as
         // RegisterShowManagement provides. ResolveOptional passes null when no instance selection
         // source is registered.
         builder.Register(e => new ENetManager(
            e.Resolve<ISympholightConfigurationInternal>(),
            e.Resolve<IPlatformInformation>().HardwareBase,
            e.Resolve<Torverex.Devices.DeviceManagement.DevicesManager>(),
            (ShowFileManager)e.Resolve<IShowFileManager>(),
            e.Resolve<RemoteInstanceManager>(),
            e.Resolve<Cooperation.Management.CooperationManager>(),
            e.Resolve<Torverex.OldRenderEngine.Engine.Core.EngineCore>(),
            e.Resolve<IControllerTemperatureProvider>(),
            e.ResolveOptional<Torverex.Devices.ENet.Management.IInstanceSelectedEventSource>(),
            e.Resolve<IDateTimeProvider>(),
            e.Resolve<IPlatformFeatures>())).
            AsSelf().
            As<Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management.IENetManager, IENetSympholightDataProvider>().
            SingleInstance().
            OnActivated(e => e.Context.Resolve<Cooperation.Management.CooperationManager>().InjectDependencies(
               e.Context.Resolve<Torverex.OldRenderEngine.Engine.Core.EngineCore>(),
               e.Instance,
               e.Context.Resolve<Torverex.Devices.DeviceManagement.DevicesManager>(),
               e.Context.Resolve<Cooperation.InstancesManager>(),
               (ShowFileManager)e.Context.Resolve<IShowFileManager>(),
               new Cooperation.CooperationModule(),
               e.Context.Resolve<ISympholightConfigurationInternal>(),
               e.Context.Resolve<SystemModel>()));
         // Resolved with CoreLifetimeManager (see the frontends' modules): its observation starts
         // with the core.
         builder.RegisterType<Cooperation.LiveDeviceTracker>().
            AsSelf().
            As<Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management.IENetManagerObserver>().
            SingleInstance().
            OnActivated(e => e.Instance.Start());
      }

      private static void RegisterShowManagement(ContainerBuilder builder)
      {
         // Both ModelLifetimeManager resolves return the same singleton; its DesignTimeContent is
         // passed separately. The workflow scheduler and runtime model come from RegisterWorkflow.
         builder.Register((e, x) => new ShowFileManager(
            e.Resolve<ModelLifetimeManager>(),
            e.Resolve<IPathHelper>(),
            e.Resolve<ModelLifetimeManager>().DesignTimeContent,
            e.Resolve<PackageManager>(),
            e.Resolve<MediaManager>(),
            e.Resolve<IDateTimeProvider>(),
            e.Resolve<IPlatformFeatures>(),
            e.Resolve<WorkflowScheduler>(),
            e.Resolve<RuntimeWorkflowModel>(),
            e.Resolve<IFixtureDeviceTypeRegistration>())).
            As<IShowFileManager>().
            SingleInstance().
            OnActivated(e => e.Context.Resolve<CoreLifetimeManager>().ShowFileManager = e.Instance);
      }

      private static void RegisterDali(ContainerBuilder builder)
      {
         // The concrete type and the interface share one instance.
         builder.RegisterType<ExternalDaliManager>().
            AsSelf().
            As<IExternalDaliManager>().
            SingleInstance();
         // The concrete type and the interface share one instance.
         builder.RegisterType<DaliAccessProvider>().
            AsSelf().
            As<IDaliAccessProvider>().
            SingleInstance();
      }

      private static void RegisterWorkflow(ContainerBuilder builder)
      {
         // Shared scheduler, also injected into ShowFileManager.
         builder.RegisterType<WorkflowScheduler>().
            AsSelf().
            SingleInstance();
         builder.RegisterType<PersistentWorkflowTemplateImporter>().
            As<IPersistentWorkflowTemplateImporter>().
            SingleInstance();
         // Registered without SingleInstance, so each resolve of ITimer creates a new timer.
         builder.RegisterType<Torverex.Base.Timing.ThreadingTimer>().
            As<Torverex.Base.Timing.ITimer>();
         // One runtime model instance serves the concrete type and the internal interface.
         builder.RegisterType<RuntimeWorkflowModel>().
            AsSelf().
            As<IRuntimeWorkflowModelInternal>().
            SingleInstance();
         builder.RegisterType<WorkflowRuntimeModelProvider>().
            As<IWorkflowRuntimeModelProvider>().
            SingleInstance();
      }

      private static void RegisterStreaming(ContainerBuilder builder)
      {
         // The concrete type and the interface share one instance.
         builder.RegisterType<DistributedLightingSystem>().
            AsSelf().
            As<IDistributedLightingSystem>().
            SingleInstance();
      }

      private static void RegisterRepositories(ContainerBuilder builder)
      {
          builder.RegisterType<RepositoryContainer>().
             As<IRepositoryContainer>().
             SingleInstance();
         builder.RegisterType<A.RdmCommandTemplateLibraryManager>().
            As<IRdmCommandTemplateLibraryManager>().
            SingleInstance();
         builder.RegisterType<RdmCommandTemplateLibraryReader>().
            As<IRdmCommandTemplateLibraryReader>().
            SingleInstance();
         // This platform check runs once while the module loads, not when the service is resolved,
         // so only one provider is ever registered.
         if (Environment.OSVersion.Platform == PlatformID.Unix)
         {
             builder.RegisterType<AdditionalScriptingAssembliesCollectionProviderUnix>().
                 As<IAdditionalScriptingAssembliesCollectionProvider>().
                 SingleInstance();
         }
         else
         {
             builder.RegisterType<ScriptingAssembliesCollectionProvider>().
                 As<IAdditionalScriptingAssembliesCollectionProvider>().
                 SingleInstance();
         }

      }

      private static void RegisterRendering(ContainerBuilder builder)
      {
         // The show's content and the engine that runs it; the engine's runtime content
         // follows the design-time content, and its cycle runs from its creation until
         // CoreLifetimeManager stops it.
         builder.Register(e => new Torverex.Content.Model.DesignTimeContent("Content")).
            AsSelf().
            SingleInstance();
         // OnActivated starts the engine on its first resolve. Resolving EngineCore or
         // IEngineCoreInternal anywhere, directly or through ENetManager, therefore starts it.
         builder.Register(e => new Torverex.OldRenderEngine.Engine.Core.EngineCore(e.Resolve<Torverex.Content.Model.DesignTimeContent>())).
            AsSelf().
            As<IEngineCoreInternal>().
            SingleInstance().
            OnActivated(e => e.Instance.Start());
         builder.RegisterType<Content.RuntimeContentProvider>().
            As<IRuntimeContentProvider>().
            SingleInstance();
         // One instance answers both as the settings container and as an editable model.
         builder.RegisterType<ShowSettingsContainer>().
            As<ISettingsContainer>().
            As<IEditableModel>().
            SingleInstance();
         // Resolving IEnumerable collects every registered IDmxProcessor; with none registered the
         // dispatcher gets an empty sequence.
         builder.RegisterType<DmxDispatcher>().
            AsSelf().
            SingleInstance().
            OnActivated(
                e => e.Instance.RegisterDmxProcessors(e.Context.Resolve<IEnumerable<IDmxProcessor>>()));
         // Each repository is exposed as itself, as its typed Repository and as IStoredRepository.
         // IEnumerable<IStoredRepository> therefore yields all four.
         builder.RegisterType<ControllerRepository>().
            AsSelf().
            As<Repository<Controller>, IStoredRepository>().
            SingleInstance();
         builder.RegisterType<FixtureRepository>().
            AsSelf().
            As<Repository<Fixture>, IStoredRepository>().
            SingleInstance();
         builder.RegisterType<LayoutRepository>().
            AsSelf().
            As<Repository<Layout>, IStoredRepository>().
            SingleInstance();
         builder.RegisterType<EffectRepository>().
            AsSelf().
            As<Repository<BlendedEffect>, IStoredRepository>().
            SingleInstance();
      }
      #endregion
   }
}
