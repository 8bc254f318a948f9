/*
 * Builds, wires and tears down the core of the lighting controller. The constructor stores
 * injected services, clamps per-core render limits, sizes the value buffers and loads or creates
 * the instance id. Initialize then runs a fixed sequence in which later steps use objects made by
 * earlier ones: show file models with their readers, writers and updaters, render pipelines, DALI,
 * Modbus and RDM managers, effect and workflow block factories, the optional new engine, the
 * backup manager and the web servers. Cleanup undoes this. Listeners gathered during Initialize
 * are polled by HandleRuntimeControl, and HandleFrontendReaction may call them again with the
 * frontend.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Autofac;
using Torverex.Base;
using Torverex.Base.Data;
using Torverex.Base.SingleInstance;
using Torverex.Base.Utils;
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Content.Model.ColorEffects.BlendMethods;
using Torverex.Content.Model.ColorEffects.Effects;
using Torverex.Content.Model.ColorIntensityMapping;
using Torverex.Content.Model.IntensityEffects.BlendMethods;
using Torverex.Content.Model.IntensityEffects.Effects;
using Torverex.Content.Model.RgbwColorMapping;
using Torverex.Content.Model.RgbwEffects.BlendMethods;
using Torverex.Content.Model.RgbwEffects.Effects;
using Torverex.Content.Model.RgbwIntensityMapping;
using Torverex.Content.Model.Scenes;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.Controllers.Temperature;
using Torverex.Contracts.Internal.Engine;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Contracts.Internal.KeyValueStore;
using Torverex.Contracts.Internal.RdmCommand;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Contracts.Internal.Threading;
using Torverex.Contracts.Internal.Utils;
using Torverex.Contracts.Providers;
using Torverex.Contracts.Rdm;
using Torverex.Devices;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.AnalogIo;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.Contracts.Internal.Interfaces.DigitalInput;
using Torverex.Devices.Contracts.Internal.Interfaces.Dmx;
using Torverex.Devices.Contracts.Internal.Interfaces.EBus;
using Torverex.Devices.Contracts.Internal.Interfaces.Modbus;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Contracts.Internal.Interfaces.Relay;
using Torverex.Devices.Contracts.Internal.Interfaces.RemoteControl;
using Torverex.Devices.Contracts.Internal.Interfaces.Serial;
using Torverex.Devices.Contracts.Internal.Interfaces.SymplTrace;
using Torverex.Devices.DataCollection;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.Dali;
using Torverex.Devices.Interfaces.Dali.Faders;
using Torverex.Devices.Interfaces.Dmx;
using Torverex.Devices.Interfaces.EBus.Topology;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.Devices.Interfaces.Protocols.TiUsb.Management;
using Torverex.Devices.Interfaces.Protocols.TiUsb.Topology;
using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Interfaces.Serial.Local;
using Torverex.Devices.Interfaces.SymplTrace;
using Torverex.Devices.Interfaces.SymplTrace.Topology;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Repository;
using SympholightCore.ENet.Management;
using Torverex.DistributedData;
using Torverex.DistributedData.NetFramework;
using Torverex.License.Contracts.Internal;
using Torverex.OldRenderEngine;
using Torverex.OldRenderEngine.Dmx;
using Torverex.OldRenderEngine.Effects.Engine;
using Torverex.OldRenderEngine.Effects.Engine.Animation;
using Torverex.OldRenderEngine.Effects.Engine.ColorEffects.BlendMethods;
using Torverex.OldRenderEngine.Effects.Engine.ColorEffects.Effects;
using Torverex.OldRenderEngine.Effects.Engine.ColorIntensityMapping;
using Torverex.OldRenderEngine.Effects.Engine.IntensityEffects.BlendMethods;
using Torverex.OldRenderEngine.Effects.Engine.IntensityEffects.Effects;
using Torverex.OldRenderEngine.Effects.Engine.PositionMappedEffects;
using Torverex.OldRenderEngine.Effects.Engine.RgbwColorMapping;
using Torverex.OldRenderEngine.Effects.Engine.RgbwEffects.BlendMethods;
using Torverex.OldRenderEngine.Effects.Engine.RgbwEffects.Effects;
using Torverex.OldRenderEngine.Effects.Engine.RgbwIntensityMapping;
using Torverex.OldRenderEngine.Effects.Engine.Scenes;
using Torverex.OldRenderEngine.Effects.Engine.Sequencer;
using Torverex.OldRenderEngine.Engine;
using Torverex.OldRenderEngine.Engine.Channels.Specification;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.OldRenderEngine.Engine.TestingTool;
using Torverex.OldRenderEngine.Repository;
using Torverex.OldRenderEngine.Rendering.Data;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Torverex.OldRenderEngine.Sequencer.LiveModel;
using Torverex.Scripting.Compatibility;
using Torverex.VideoInput;
using Torverex.VideoInput.Contracts;
using Torverex.VideoInput.Contracts.DeviceManagement;
using Torverex.VideoInput.Contracts.Providers;
using log4net;
using SympholightCore.ActionPad;
using SympholightCore.AppConfiguration.Locations;
using SympholightCore.Arrangement;
using SympholightCore.Backup;
using SympholightCore.Cache;
using SympholightCore.ContentModel;
using SympholightCore.DaliSL;
using SympholightCore.Http.Core;
using SympholightCore.Modbus;
using SympholightCore.Rdm.Model.DesignTimeModel;
using SympholightCore.Scripting.Management;
using SympholightCore.Scripting.Model;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence.DistributedData;
using SympholightCore.ShowManagement.Persistence.EDmx;
using SympholightCore.ShowManagement.Persistence.LayoutModel;
using SympholightCore.ShowManagement.Persistence.ScriptModel.ScriptUpdaters;
using SympholightCore.ShowManagement.Persistence.SystemModel.SystemModelUpdaters;
using SympholightCore.ShowManagement.Persistence.Updaters;
using SympholightCore.InternalDependencies.PersistentModelUpdate;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Utils;
using SympholightCore.Workflow.Blocks.Rdm.Engine;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.TemplateTargetUpdater;

namespace SympholightCore.AppConfiguration
{
	public sealed partial class CoreLifetimeManager :
		IDisposable
	{
		/// <summary>
		/// Separate logger for path-related messages. SetupWebApi writes its port-conflict error
		/// only here, while SetupRestApi writes its error both here and to the default logger.
		/// </summary>
		private readonly ILog m_pathLog = LogManager.GetLogger(Log.SympholightCorePaths, Log.DefaultLoggerName);
		private static int m_internalIdCounter;
		private static int m_internalIdGenerationSync;
		private readonly ILog m_defaultLog = LogManager.GetLogger(Log.SympholightCore, Log.DefaultLoggerName);
		/// <summary>
		/// Listeners added by RegisterRuntimeControlListener during Initialize.
		/// HandleRuntimeControl polls them in insertion order.
		/// </summary>
		private readonly List<IRuntimeTask> m_runtimeControlListenerList = new List<IRuntimeTask>();
		/// <summary>
		/// The listeners that answered CallFrontend in HandleRuntimeControl. HandleFrontendReaction
		/// walks this list in the order they were added.
		/// </summary>
		private readonly List<IRuntimeTask> m_runtimeControlWithFrontendListenerList = new List<IRuntimeTask>();
		private readonly ISympholightConfigurationInternal m_configuration;
		private readonly ModelLifetimeManager m_modelLifetimeManager;
		private readonly SympholightHardwareBase m_hardwareBase;
		private readonly IRdm m_rdm;
		private readonly IRdmCommandBuilder m_rdmCommandBuilder;
		private readonly IRdmCommandTemplateLibraryManager m_rdmCommandTemplateLibraryManager;
		/// <summary>
		/// Shared by DmxRenderer and TestingToolDmxRenderer, which are both built on this one
		/// merger in Initialize.
		/// </summary>
		public readonly IDmxUniverseMerger _dmxUniverseMerger;
		private readonly IUserAuthorization m_userAuthorization;
		/// <summary>
		/// The same object as the showSettingsModel constructor argument, viewed as an
		/// IEditableModel so the show file manager can register and persist it.
		/// </summary>
		private readonly IEditableModel m_showSettingsModel;
		private readonly ILiveDevicesShowTopologyObserver m_liveDevicesObserver;
		private readonly ISettingsContainer m_showSettingsContainer;
		/// <summary>
		/// Set only when the configuration selects the new engine. Cleanup stops its database and
		/// render engine through null-conditional calls, so it may stay null.
		/// </summary>
		private IDistributedLightingSystem m_distributedLightingSystem;
		/// <summary>
		/// Makes a second Initialize call return at once and keeps command-line show loading off
		/// until startup is complete. Cleanup resets it to false.
		/// </summary>
		private bool m_initialized;
		/// <summary>
		/// Folder served under the docs path on hardware bases other than the two Linux ones. The
		/// constructor fills it from the platform's log directory.
		/// </summary>
		private readonly string m_staticFilesDirectoryPath;
		/// <summary>
		/// Lower bound of rendered functions per core, clamped in the constructor and handed with
		/// the upper bound to every 2D and 3D sequence item factory.
		/// </summary>
		private readonly int m_minimumRenderedFunctionsPerCore;
		/// <summary>
		/// Upper bound of rendered functions per core. It is also the capacity argument of all six
		/// value buffer managers.
		/// </summary>
		private readonly int m_maxRenderedFunctionsPerCore;
		/// <summary>
		/// Built on the design-time content in the constructor. Cleanup calls its Cleanup.
		/// </summary>
		private readonly FadeTimeValidator m_fadeTimeValidator;
		private readonly LocationLibrary m_locationLibrary;
		private readonly ISystemDeviceTypeRegistration m_systemDeviceTypeRegistration;
		private readonly IEnumerable<IModuleManagement> m_modules;
		private readonly IVideoSourceCaptureDeviceBusInterface m_videoSourceCaptureDeviceBusInterface;
		private readonly IVideoSourceInterfaceTypes m_videoSourceInterfaceTypes;
		private readonly IENetSympholightDataProvider m_eNetSympholightDataProvider;
		private readonly FunctionalInterfaceProvider m_functionalInterfaceProvider;
		/// <summary>
		/// Lifetime scope of the private Autofac container built in SetupBackupManager.
		/// BackupManager is resolved from this scope.
		/// </summary>
		private ILifetimeScope m_backupConnectionScope;
		/// <summary>
		/// Web host integrations resolved by key in SetupRestApi and SetupWebApi.
		/// Configuration_ConfigurationChanged and Cleanup start or stop them according to their
		/// IsRunning state.
		/// </summary>
		private IWebHostBuilderIntegration m_restWebHostBuilderIntegration;
		private IWebHostBuilderIntegration m_staticFileWebHostBuilderIntegration;
		/// <summary>
		/// Repository observers that are created and activated only when the new engine's
		/// blockstore started. Cleanup deactivates them through null-conditional calls, so they
		/// stay null otherwise.
		/// </summary>
		private ControllerRepositorySystemModelObserver m_controllerRepositorySystemModelObserver;
		private FixtureRepositorySystemModelObserver m_fixtureRepositorySystemModelObserver;
		private LayoutRepositoryLayoutModelObserver m_layoutRepositoryLayoutModelObserver;
		private FixtureRepositoryLayoutModelObserver m_fixtureRepositoryLayoutModelObserver;
		private EffectRepositoryContentObserver m_effectRepositoryContentObserver;
		private VideoInputModule m_videoInputModule;
		private DataHubClient m_dataHubClient;
		/// <summary>
		/// Makes Dispose idempotent: a later call finds the flag set and does nothing.
		/// </summary>
		private bool m_hasBeenDisposed;
		private readonly CommandLineOptions m_commandLineOptions = new CommandLineOptions();

		/// <summary>
		/// Stores the injected services, derives render limits and buffers, and reads or creates
		/// the instance id. Nothing is started here; Initialize does that. Only userAuthorization
		/// is null-checked. configuration, modelLifetimeManager, platformInformation and pathHelper
		/// are dereferenced in this body, so they must be non-null.
		/// </summary>
		public CoreLifetimeManager(ISympholightConfigurationInternal configuration, ModelLifetimeManager modelLifetimeManager, IPathHelper pathHelper, ISynchronizationTarget synchronizationTarget, IPlatformInformation platformInformation, IDevicesManager devicesManager,
			SympholightRdmManager sympholightRdmManager, RdmModelManager rdmModelManager, IPlatformFeatures platformFeatures, WorkflowScheduler workflowScheduler, RuntimeWorkflowModel runtimeWorkflowModel, IPersistentWorkflowTemplateImporter workflowTemplateImporter,
			IRdm rdm, IRdmCommandBuilder rdmCommandBuilder, IRdmCommandTemplateLibraryManager rdmCommandTemplateLibraryManager, IDmxUniverseMerger dmxUniverseMerger, DmxInterfaceMap dmxInterfaceMap, IUserAuthorization userAuthorization, MediaManager mediaManager,
			ISettingsContainer showSettingsContainer, ILiveDevicesShowTopologyObserver liveDevicesObserver, IRemoteInstanceManager remoteInstanceManager, IENetSympholightDataProvider eNetSympholightDataProvider, IDataCollector dataCollector,
			IEngineCoreInternal engine, ISystemDeviceTypeRegistration systemDeviceTypeRegistration, IDirectXCapsUi directXCapsUi, IDmxInterfaceRepository dmxInterfaceRepository, IAnalogIoInterfaceRepository analogIoInterfaceRepository,
			IRelayInterfaceRepository relayInterfaceRepository, IEBusInterfaceRepository eBusInterfaceRepository, ISerialInterfaceRepository serialInterfaceRepository, IDigitalInputInterfaceRepository digitalInputInterfaceRepository,
			IDaliInterfaceRepository daliInterfaceRepository, ISymplTraceInterfaceRepository symplTraceInterfaceRepository, IControllerTemperatureProvider controllerTemperatureProvider, IModbusTcpInterfaceRepository modbusTcpInterfaceRepository,
			IModbusSerialInterfaceRepository modbusSerialInterfaceRepository, IENetManager enetManager, ISettingsContainer showSettingsModel, IVideoSourceCaptureDeviceBusInterface videoSourceCaptureDeviceBusInterface,
			IVideoSourceInterfaceTypes videoSourceInterfaceTypes, DmxDispatcher dmxDispatcher, IEnumerable<IModuleManagement> modules, FunctionalInterfaceProvider functionalInterfaceProvider)
		{
			// Checked before any assignment in the constructor body, so a missing authorization
			// fails construction before anything else is stored.
			if(userAuthorization == null) throw new ArgumentNullException(nameof(userAuthorization));

			m_modules = modules;

			m_configuration = configuration;
			m_modelLifetimeManager = modelLifetimeManager;
			// Cached once. Initialize, the web UI and workflow factories test this value, for
			// example for the Sixteen and Template flags and the two Linux hardware bases.
			m_hardwareBase = platformInformation.HardwareBase;
			m_rdm = rdm;
			m_rdmCommandBuilder = rdmCommandBuilder;
			m_rdmCommandTemplateLibraryManager = rdmCommandTemplateLibraryManager;
			_dmxUniverseMerger = dmxUniverseMerger;
			DmxInterfaceMap = dmxInterfaceMap;
			m_userAuthorization = userAuthorization;
			// The cast goes through object. It throws InvalidCastException at run time if the
			// settings container does not implement IEditableModel.
			m_showSettingsModel = (IEditableModel)(object)showSettingsModel;
			PathHelper = pathHelper;
			SynchronizationTarget = synchronizationTarget;
			// The platform log directory becomes the docs folder that SetupRestApi serves on
			// hardware bases other than the two Linux ones.
			m_staticFilesDirectoryPath = platformInformation.LogDirectory;
			DevicesManager = devicesManager;
			SympholightRdmManager = sympholightRdmManager;
			RdmModelManager = rdmModelManager;
			WorkflowScheduler = workflowScheduler;
			RuntimeWorkflowModel = runtimeWorkflowModel;
			WorkflowTemplateImporter = workflowTemplateImporter;
			MediaManager = mediaManager;
			m_liveDevicesObserver = liveDevicesObserver;
			RemoteInstanceManager = remoteInstanceManager;
			m_eNetSympholightDataProvider = eNetSympholightDataProvider;
			DataCollector = dataCollector;
			Engine = engine;
			DirectXCapsUi = directXCapsUi;
			DmxInterfaceRepository = dmxInterfaceRepository;
			AnalogIoInterfaceRepository = analogIoInterfaceRepository;
			RelayInterfaceRepository = relayInterfaceRepository;
			EBusInterfaceRepository = eBusInterfaceRepository;
			SerialInterfaceRepository = serialInterfaceRepository;
			DigitalInputInterfaceRepository = digitalInputInterfaceRepository;
			DaliInterfaceRepository = daliInterfaceRepository;
			SymplTraceInterfaceRepository = symplTraceInterfaceRepository;
			ModbusTcpInterfaceRepository = modbusTcpInterfaceRepository;
			ModbusSerialInterfaceRepository = modbusSerialInterfaceRepository;
			ControllerTemperatureProvider = controllerTemperatureProvider;
			ENetManager = enetManager;
			m_videoSourceCaptureDeviceBusInterface = videoSourceCaptureDeviceBusInterface;
			m_videoSourceInterfaceTypes = videoSourceInterfaceTypes;
			DmxDispatcher = dmxDispatcher;
			m_functionalInterfaceProvider = functionalInterfaceProvider;

			// The configured minimum is raised to at least 64. For example, a configured 32
			// becomes 64 and a configured 200 stays 200.
			m_minimumRenderedFunctionsPerCore = Math.Max(configuration.MinimumRenderedFunctionsPerCore, 64);
			// The maximum is raised to at least the minimum and capped at 8192. For example,
			// minimum 64 with a configured maximum of 10000 gives 8192, and minimum 200 with a
			// configured maximum of 100 gives 200.
			m_maxRenderedFunctionsPerCore = Math.Min(Math.Max(configuration.MaximumRenderedFunctionsPerCore, m_minimumRenderedFunctionsPerCore), 8192);
			m_fadeTimeValidator = new FadeTimeValidator(modelLifetimeManager.DesignTimeContent);
			m_showSettingsContainer = showSettingsContainer;

			// All six buffer managers get the same capacity argument, the clamped maximum. The
			// color, intensity, RGBW, int and double managers are handed to the effect factories
			// that produce those value types.
			ColorBufferManager = new ValueBufferManager<ProPhotoColor>(m_maxRenderedFunctionsPerCore);
			IntensityBufferManager = new ValueBufferManager<HdrIntensity>(m_maxRenderedFunctionsPerCore);
			RgbwBufferManager = new ValueBufferManager<RgbwColor>(m_maxRenderedFunctionsPerCore);
			DmxChannelBufferManager = new ValueBufferManager<byte>(m_maxRenderedFunctionsPerCore);
			IntBufferManager = new ValueBufferManager<int>(m_maxRenderedFunctionsPerCore);
			DoubleBufferManager = new ValueBufferManager<double>(m_maxRenderedFunctionsPerCore);

			// The second argument is true only when the hardware base equals EpixPoweredByLinux or
			// SixteenPoweredByLinux. Any other value gives false.
			DateTimeProvider = new DateTimeProvider(configuration, platformInformation.HardwareBase == SympholightHardwareBase.EpixPoweredByLinux || platformInformation.HardwareBase == SympholightHardwareBase.SixteenPoweredByLinux);

			m_systemDeviceTypeRegistration = systemDeviceTypeRegistration;

			// The settings file goes through PathHelper.UpdateSettingsFile first. Only then is its
			// exclusive ProgramData path resolved and handed to LocationLibrary.
			PathHelper.UpdateSettingsFile(SwiftLEDSettingsFilename);
			var locationLibraryFile = PathHelper.GetPath(RootPathKind.ProgramData, VersionedPath.Exclusive, SwiftLEDSettingsFilename);
			m_locationLibrary = new LocationLibrary(locationLibraryFile);

			PlatformFeatures = platformFeatures;

			// Done last in the constructor. GetInstanceId swallows its own file errors, so this
			// step cannot make construction fail through I/O.
			m_configuration.InstanceId = GetInstanceId(PathHelper);
		}

		/// <summary>
		/// Public entry of the dispose pattern. It passes true, so the first call runs Cleanup.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Runs Cleanup and disposes the platform features only on the first call with disposing
		/// set to true. With disposing false it only marks the object as disposed.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if(!m_hasBeenDisposed)
			{
				if(disposing)
				{
					// Cleanup runs before PlatformFeatures is disposed. The feature object is
					// disposed only if it implements IDisposable.
					Cleanup();
					(PlatformFeatures as IDisposable)?.Dispose();
				}

				m_hasBeenDisposed = true;
			}
		}

		public ISettingsContainer ShowSettingsContainer => m_showSettingsContainer;

		public LocationLibrary LocationLibrary => m_locationLibrary;

		public CommandLineOptions CommandLineOptions => m_commandLineOptions;

		public IPathHelper PathHelper { get; }

		public DateTimeProvider DateTimeProvider { get; }

		public ISynchronizationTarget SynchronizationTarget { get; }

		public IRemoteInstanceManager RemoteInstanceManager { get; private set; }

		/// <summary>
		/// Settable from outside. Cleanup sets it to null.
		/// </summary>
		public DmxInterfaceMap DmxInterfaceMap { get; set; }

		public IDirectXCapsUi DirectXCapsUi { get; private set; }

		public IEngineCoreInternal Engine { get; private set; }

		public IENetManager ENetManager { get; private set; }

		public IVideoSourceCaptureDeviceBusInterface VideoSourceCaptureDeviceBusInterface => m_videoSourceCaptureDeviceBusInterface;

		public IVideoSourceInterfaceTypes VideoSourceInterfaceTypes => m_videoSourceInterfaceTypes;

		public IENetSympholightDataProvider ENetSympholightDataProvider => m_eNetSympholightDataProvider;

		public SymplTraceRepository SymplTraceRepository { get; private set; }

		public SympholightRdmManager SympholightRdmManager { get; private set; }

		public ExternalDaliManager SympholightDaliManager { get; private set; }

		public TiUsbManager TiUsbManager { get; private set; }

		public ExternalModbusManager SympholightModbusManager { get; private set; }

		public FunctionalInterfaceProvider FunctionalInterfaceProvider => m_functionalInterfaceProvider;

		public LayoutManager LayoutManager { get; private set; }

		/// <summary>
		/// Public setter. As the comment in Initialize notes, the show file manager is assigned
		/// here when it is first resolved. Cleanup clears it again.
		/// </summary>
		public IShowFileManager ShowFileManager { get; set; }

		public HttpServer WebServer { get; private set; }

		public IDevicesManager DevicesManager { get; private set; }

		public MediaManager MediaManager { get; }

		public DmxRenderer DmxRenderer { get; private set; }

		public DmxDispatcher DmxDispatcher { get; private set; }

		public TestingToolDmxRenderer TestingToolDmxRenderer { get; private set; }

		public ContentRenderPipeline OutputPipeline { get; private set; }

		public ContentRenderPipeline SetupPipeline { get; private set; }

		public LiveModelSequencer OutputSequencer { get; private set; }

		public ScriptManager ScriptManager { get; private set; }

		public ActionPadLibrary ActionPadLibrary { get; private set; }

		/// <summary>
		/// This and the five managers below are sized in the constructor by the clamped per-core
		/// maximum.
		/// </summary>
		public IValueBufferManager<ProPhotoColor> ColorBufferManager { get; }

		public IValueBufferManager<HdrIntensity> IntensityBufferManager { get; }

		public IValueBufferManager<RgbwColor> RgbwBufferManager { get; }

		public IValueBufferManager<byte> DmxChannelBufferManager { get; }

		public IValueBufferManager<int> IntBufferManager { get; }

		public IValueBufferManager<double> DoubleBufferManager { get; }

		public ContentModelObserver ContentModelObserver { get; private set; }

		public DaliEngineModule DaliEngineModule { get; private set; }

		public IBackupManager BackupManager { get; private set; }

		public IPersistentWorkflowTemplateImporter WorkflowTemplateImporter { get; }

		public PersistentLayoutModelReader PersistentLayoutModelReader { get; private set; }

		public IDataCollector DataCollector { get; private set; }

		/// <summary>
		/// Recomputed from the current configuration on every read, so port changes are seen
		/// without caching.
		/// </summary>
		public bool PortConflict => PortConflictLogic();
		internal IPlatformFeatures PlatformFeatures { get; }
		internal IControllerTemperatureProvider ControllerTemperatureProvider { get; private set; }
		internal RdmModelManager RdmModelManager { get; private set; }
		internal IDmxInterfaceRepository DmxInterfaceRepository { get; private set; }
		internal IAnalogIoInterfaceRepository AnalogIoInterfaceRepository { get; private set; }
		internal IRelayInterfaceRepository RelayInterfaceRepository { get; private set; }
		internal IEBusInterfaceRepository EBusInterfaceRepository { get; private set; }
		internal ISerialInterfaceRepository SerialInterfaceRepository { get; private set; }
		internal IDigitalInputInterfaceRepository DigitalInputInterfaceRepository { get; private set; }
		internal IDaliInterfaceRepository DaliInterfaceRepository { get; private set; }
		internal IModbusTcpInterfaceRepository ModbusTcpInterfaceRepository { get; private set; }
		internal IModbusSerialInterfaceRepository ModbusSerialInterfaceRepository { get; private set; }
		internal ISymplTraceInterfaceRepository SymplTraceInterfaceRepository { get; private set; }
		internal CacheManager CacheManager { get; private set; }
		internal A.ContentManager AdministrativeWebUi { get; private set; }
		internal PackageManager PackageManager { get; private set; }
		internal ChannelGroupSpecsManager ChannelGroupsManager { get; private set; }
		internal RuntimeWorkflowModel RuntimeWorkflowModel { get; private set; }
		internal WorkflowScheduler WorkflowScheduler { get; private set; }
		internal EngineRuntimeAdapter WorkflowRuntimeUpdater { get; private set; }
		internal UdpClientManager UdpClientManager { get; private set; }
		internal A.UdpSocketPool UdpSocketPool { get; private set; }
		internal RdmObserverBlockUpdaterManager RdmObserverBlockUpdaterManager { get; private set; }
		internal IRepositoryContainer RepositoryContainer { get; private set; }

		/// <summary>
		/// Reads a persisted GUID from the file named by EditableApplicationSettings.KeyInstanceId
		/// in the app data directory, or creates and stores a new one. Every I/O or parse error is
		/// swallowed. If the file can never be written, the result is a fresh GUID on every start.
		/// </summary>
		public static Guid GetInstanceId(IPathHelper pathHelper)
		{
			Guid instanceId = Guid.Empty;
			bool success = false;

			// Uses VersionedPath.None, unlike the Exclusive paths used elsewhere in this class.
			var dataDir = pathHelper.GetPath(RootPathKind.App, VersionedPath.None, DataDirectoryName);
			
			try
			{
				// Creating the directory first lets the later write succeed on first run.
				// CreateDirectory does nothing when the directory already exists.
				Directory.CreateDirectory(dataDir);
				// A missing file throws, and the catch below turns that into a newly generated id.
				var data = File.ReadAllText(Path.Combine(dataDir, EditableApplicationSettings.KeyInstanceId), Encoding.ASCII);
				// Only exactly 32 characters are accepted, two hex digits for each of the 16 GUID
				// bytes. Any other length, for example a text with dashes or a trailing newline,
				// skips parsing, and a new id then overwrites the file.
				if(data.Length == 32)
				{
					// A non-hex character makes Convert.ToByte throw FormatException. The
					// exception is swallowed and also leads to a new id.
					instanceId = new Guid(HexString2Bytes(data));
					success = true;
				}
			}
			catch(Exception)
			{
			}

			if(!success)
			{
				// Reached on first run and whenever the file is missing, unreadable or malformed.
				instanceId = Guid.NewGuid();
				try
				{
					// BitConverter.ToString gives pairs such as 1A-2B-... in ToByteArray order.
					// Removing the dashes yields 32 uppercase hex characters. HexString2Bytes
					// turns them back into the same byte order for new Guid(byte[]), so the stored
					// value round-trips.
					string guid = BitConverter.ToString(instanceId.ToByteArray()).Replace("-", "");
					// A failed write is swallowed. The new id is still returned, but the next
					// start will generate another one.
					File.WriteAllText(Path.Combine(dataDir, EditableApplicationSettings.KeyInstanceId), guid, Encoding.ASCII);
				}
				catch(Exception)
				{
				}
			}

			return instanceId;
		}

		/// <summary>
		/// Turns each pair of hex characters into one byte; Convert.ToByte with base 16 accepts
		/// both cases. For example, 0aFF gives the bytes 0x0A and 0xFF. With an odd length, the
		/// last Substring call throws; GetInstanceId passes only 32-character strings.
		/// </summary>
		private static byte[] HexString2Bytes(string hexString)
		{
			var arrOut = new byte[hexString.Length / 2];
			for(int i = 0; i < hexString.Length; i += 2)
			{
				arrOut[i / 2] = Convert.ToByte(hexString.Substring(i, 2), 16);
			}
			return arrOut;
		}

		/// <summary>
		/// Polls each runtime control listener in registration order and combines their answers. A
		/// StopInstance answer returns at once, and later listeners are not asked. CallFrontend
		/// answers are collected for HandleFrontendReaction. The out code is the last non-zero code
		/// reported: codes 0, 3, 0, 5 give 5, and all zeros give 0.
		/// </summary>
		internal RuntimeControlResult HandleRuntimeControl(out int code)
		{
			code = 0;

			//
			//Handle all listeners that can handle the request
			//
			for(var i = 0; i < m_runtimeControlListenerList.Count; i++)
			{
				// A listener that reports 0 does not reset a code set by an earlier one.
				int c;
				var result = m_runtimeControlListenerList[i].OnInitialize(out c);
				if(c != 0)
				{
					code = c;
				}

				switch(result)
				{
					case RuntimeControlResult.CallFrontend:
						// Only collected here. The listener is called again with a frontend in
						// HandleFrontendReaction.
						m_runtimeControlWithFrontendListenerList.Add(m_runtimeControlListenerList[i]);
						break;
					case RuntimeControlResult.StopInstance:
						// Any code this listener reported was already copied into the out
						// parameter before the switch.
						return RuntimeControlResult.StopInstance;				
				}
			}

			//
			//If no runtime control listener with frontend reaction has been registered. Return
			//
			if(m_runtimeControlWithFrontendListenerList.Count <= 0)
			{
				// No listener asked for the frontend, so the caller can proceed normally.
				return RuntimeControlResult.ContinueAsUsual;
			}

			return RuntimeControlResult.CallFrontend;
		}

		/// <summary>
		/// Second phase after HandleRuntimeControl returned CallFrontend. Each collected listener
		/// gets OnUninitialize with the frontend, in the order it was collected.
		/// </summary>
		internal void HandleFrontendReaction(ISympholightFrontend sympholightFrontend)
		{
			if(sympholightFrontend == null) throw new ArgumentNullException(nameof(sympholightFrontend));

			for(var i = 0; i < m_runtimeControlWithFrontendListenerList.Count; i++)
			{
				m_runtimeControlWithFrontendListenerList[i].OnUninitialize(sympholightFrontend);
			}
		}

		/// <summary>
		/// Builds the running core in a fixed order and returns true; a second call returns true
		/// without doing anything. Later steps read objects made by earlier ones. For example, the
		/// DALI manager is needed by SetupDevicesRepositories and by the workflow block factories,
		/// and BackupManager must exist before the web UI pages that take it. Module failures are
		/// only logged; exceptions from other steps propagate and leave m_initialized false.
		/// </summary>
		internal bool Initialize()
		{
			if(m_initialized)
			{
				return true;
			}

			// On Windows the service runner is started. Elsewhere the instance repository pool is
			// enabled instead. Cleanup repeats the same platform test to undo this.
			if(Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				IoC.Get<ServiceRunner>().Start();
			}
			else
			{
				IoC.Get<InstanceRepositoryPool>().IsEnabled = true;
			}

			// Each module is initialized here but started only near the end of Initialize, after
			// the web servers. A module that fails to initialize is logged and is still started
			// later.
			foreach(var module in m_modules)
			{
				if(!module.Initialize())
				{
					m_defaultLog.Error("Failed to initialize " + module.Name);
				}
				else
				{
					m_defaultLog.Info("Successfully initialized " + module.Name);
				}
			}

			// The data collector gets its clock, a target built from the configuration string, and
			// an exclusive temp directory.
			DataCollector.DateTimeProvider = DateTimeProvider;
			DataCollector.Target = DataTarget.CreateFromConfigData(m_configuration.DataCollectionConfiguration);
			DataCollector.SetStorageDirectory(PathHelper.GetPath(RootPathKind.Temp, VersionedPath.Exclusive, DataCollectionDirectoryName));
			// From here on, configuration changes toggle the web hosts and may replace the data
			// target. Cleanup unsubscribes. The handler uses the web host integrations that
			// SetupRestApi and SetupWebApi assign near the end of Initialize.
			m_configuration.ConfigurationChanged += Configuration_ConfigurationChanged;

			// Calls the handler once by hand, with Unsupported as the old value and the current
			// capabilities as the new one, so the current DirectX level is logged at startup. Only
			// then is the event subscribed for later losses.
			DirectXCapsUi_EventDirectXSurfaceLost(DirectXCapsUi, new Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<DirectXCapabilities>(DirectXCapabilities.Unsupported, DirectXCapsUi.AvailableCaps));
			DirectXCapsUi.DirectXSurfaceLost += DirectXCapsUi_EventDirectXSurfaceLost;

			// May already be registered by other platforms
			m_systemDeviceTypeRegistration.RegisterSystemModelTypes();

			// The second argument is true when the platform features implement
			// IDenoPlatformFeatures.
			PackageManager = new PackageManager(MediaManager, PlatformFeatures is IDenoPlatformFeatures);

			// The cache lives in an exclusive temp directory. Cleanup disposes it.
			CacheManager = new CacheManager(PathHelper.GetPath(RootPathKind.Temp, VersionedPath.Exclusive, CacheManagerDirectoryName));

			// Persistent RDM command templates are loaded before the RDM block factories that take
			// the library manager are registered.
			m_rdmCommandTemplateLibraryManager.LoadPersistentLibraries();

			//Setup engine
			Engine.Failed += engineCore_Failed;
			// An engine failure reloads the current show. A recurring error either unloads the
			// show or only signals an error, depending on Engine.UnloadShowOnError. Both handlers
			// run their work through the synchronization target.
			Engine.RecurringErrorOccurred += Engine_RecurringErrorOccurred;

			//Setup ShowFileManager
			// The show file manager hands itself to the core when it is first resolved; unless a
			// service already took it, that happens here.
			if(ShowFileManager == null)
			{
				// The resolved instance is discarded on purpose. Afterwards ShowFileManager must
				// be non-null, because the next line dereferences it.
				IoC.Get<IShowFileManager>();
			}
			
			// The engine's model observer is registered before any model.
			ShowFileManager.RegisterModelObserver(new ModelObserver(Engine));

			//Register distributed data
			DataHubClient dataHubClient = IoC.Get<DataHubClient>();
			
			// Model Persistence
			ShowFileManager.RegisterModel(m_showSettingsModel);
			// SystemModel is cast through object to IEditableModel, which throws
			// InvalidCastException at run time if it does not implement that interface.
			ShowFileManager.RegisterModel((IEditableModel)(object)m_modelLifetimeManager.SystemModel);
			ShowFileManager.RegisterModel(m_modelLifetimeManager.LayoutModel);
			ShowFileManager.RegisterModel(m_modelLifetimeManager.DesignTimeContent);
			ShowFileManager.RegisterModel(m_modelLifetimeManager.SceneModel);
			ShowFileManager.RegisterModel(m_modelLifetimeManager.RdmDesignTimeModel);
			ShowFileManager.RegisterModel(m_modelLifetimeManager.ScriptModel);
			ShowFileManager.RegisterModel(m_modelLifetimeManager.DesignTimeWorkflowModel);
            // The Art-Net and sACN universe repositories are registered like the other persisted
            // models, with their own reader and writer pairs below.
            ShowFileManager.RegisterModel(m_modelLifetimeManager.ArtNetUniverseRepository);
            ShowFileManager.RegisterModel(m_modelLifetimeManager.StreamingAcnUniverseRepository);
			// The DataHubClient resolved above is registered as a model too. It reappears below as
			// the target of the distributed data reader and writer.
			ShowFileManager.RegisterModel(dataHubClient);

			
			// Register ModelReaders and ModelWriters
			ShowFileManager.RegisterModelReader(new PersistentModelReader(ShowSettingsContainer));
			// Readers and writers are registered in pairs over the same model instances registered
			// above. Settings use the settings container rather than the IEditableModel view of
			// it.
			ShowFileManager.RegisterModelWriter(new PersistentModelWriter(ShowSettingsContainer));
			
			ShowFileManager.RegisterModelReader(new SympholightCore.ShowManagement.Persistence.SystemModel.PersistentModelReader(m_modelLifetimeManager.SystemModel));
			ShowFileManager.RegisterModelWriter(new SympholightCore.ShowManagement.Persistence.SystemModel.PersistentModelWriter(m_modelLifetimeManager.SystemModel));
			
			// The assignment inside the call keeps this reader reachable through the
			// PersistentLayoutModelReader property. It also takes the system model.
			ShowFileManager.RegisterModelReader(PersistentLayoutModelReader = new PersistentLayoutModelReader(m_modelLifetimeManager.LayoutModel, m_modelLifetimeManager.SystemModel));
			ShowFileManager.RegisterModelWriter(new PersistentLayoutModelWriter(m_modelLifetimeManager.LayoutModel));
			
			// The content reader takes the engine's registered runtime types, which requires
			// Engine to be an EngineCore; the cast throws otherwise. The writer takes the
			// synchronization target.
			ShowFileManager.RegisterModelReader(new SympholightCore.ContentModel.PersistentModelReader(m_modelLifetimeManager.DesignTimeContent, ((EngineCore)Engine).RuntimeContent.RegisteredTypes));
			ShowFileManager.RegisterModelWriter(new SympholightCore.ContentModel.PersistentModelWriter(m_modelLifetimeManager.DesignTimeContent, SynchronizationTarget));
			
			// The scene reader takes the layout model and the design-time content as well as the
			// scene model.
			ShowFileManager.RegisterModelReader(new PersistentSceneModelReader(m_modelLifetimeManager.SceneModel, m_modelLifetimeManager.LayoutModel, m_modelLifetimeManager.DesignTimeContent));
			ShowFileManager.RegisterModelWriter(new PersistentSceneModelWriter(m_modelLifetimeManager.SceneModel));
			
			ShowFileManager.RegisterModelReader(new PersistentRdmModelReader(m_modelLifetimeManager.RdmDesignTimeModel));
			ShowFileManager.RegisterModelWriter(new PersistentRdmModelWriter(m_modelLifetimeManager.RdmDesignTimeModel));
			
			ShowFileManager.RegisterModelReader(new PersistentScriptModelReader(m_modelLifetimeManager.ScriptModel));
			ShowFileManager.RegisterModelWriter(new PersistentScriptModelWriter(m_modelLifetimeManager.ScriptModel));
			
			ShowFileManager.RegisterModelReader(new SympholightCore.Workflow.Model.PersistentModelReader(m_modelLifetimeManager.DesignTimeWorkflowModel));
			ShowFileManager.RegisterModelWriter(new SympholightCore.Workflow.Model.PersistentModelWriter(m_modelLifetimeManager.DesignTimeWorkflowModel));

            ShowFileManager.RegisterModelReader(new ArtNetModelReader(m_modelLifetimeManager.ArtNetUniverseRepository));
            ShowFileManager.RegisterModelWriter(new ArtNetModelWriter(m_modelLifetimeManager.ArtNetUniverseRepository));

            ShowFileManager.RegisterModelReader(new StreamingAcnModelReader(m_modelLifetimeManager.StreamingAcnUniverseRepository));
            ShowFileManager.RegisterModelWriter(new StreamingAcnModelWriter(m_modelLifetimeManager.StreamingAcnUniverseRepository));

			// Distributed data uses the DataHubClient resolved from IoC for both reading and
			// writing.
			ShowFileManager.RegisterModelReader(new DistributedDataModelReader(dataHubClient));
			ShowFileManager.RegisterModelWriter(new PersistentDistributedDataWriter(dataHubClient));

			// The other instances of the show (cooperation)
			var cooperationModel = IoC.Get<SympholightCore.Cooperation.Model.CooperationModel>();
			// The cooperation model follows the same pattern of model, reader and writer, plus an
			// observer tied to the IoC-resolved instances manager.
			ShowFileManager.RegisterModel(cooperationModel);
			ShowFileManager.RegisterModelReader(new SympholightCore.Cooperation.Persistence.CooperationModel.CooperationModelPersistenceReader(cooperationModel));
			ShowFileManager.RegisterModelWriter(new SympholightCore.Cooperation.Persistence.CooperationModel.CooperationModelPersistenceWriter(cooperationModel));
			ShowFileManager.RegisterModelObserver(new SympholightCore.Cooperation.CooperationModelObserver(cooperationModel, IoC.Get<SympholightCore.Cooperation.InstancesManager>()));

			// Register batch update handlers
			ShowFileManager.RegisterModelUpdater(new PersistentSystemModelUpdaterFromModel1To2(m_showSettingsContainer));
            // Batch updaters are registered in source order. The two system model updaters take
            // the settings container, and RgbwIntegrationUpdater takes the system model.
            ShowFileManager.RegisterModelUpdater(new PersistentSystemModelUpdaterFromModel2To3(m_showSettingsContainer));
			ShowFileManager.RegisterModelUpdater(new RemoveNetworktypeSympholights());
			ShowFileManager.RegisterModelUpdater(new AddDynamicPoolUpdater());
			ShowFileManager.RegisterModelUpdater(new RemoveNetworktypeSympholights2());
			ShowFileManager.RegisterModelUpdater(new AddDaliLine3AndCopperPort3());
			ShowFileManager.RegisterModelUpdater(new LayoutNextToSurfaceVersionUpdater());
			ShowFileManager.RegisterModelUpdater(new NotAllLayersVisibleByDefaultUpdater());
			ShowFileManager.RegisterModelUpdater(new FillSourceDataScriptUpdaters());
			ShowFileManager.RegisterModelUpdater(new RgbwIntegrationUpdater(m_modelLifetimeManager.SystemModel));
			ShowFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater1To2());
			ShowFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater2To3());
			ShowFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater3To4());
			ShowFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater4To5());
			ShowFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater5To6());
			ShowFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater6To7());
			ShowFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater7To8());
			ShowFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater8To10());
			ShowFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater9To10());
			ShowFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater10To11());
			ShowFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater11To12());
			ShowFileManager.RegisterModelUpdater(new PersistentWorkflowModelUpdater12To13());

			// The unversioned content updater needs the layout model and the engine's registered
			// types. V3 to V6 follow it, and V4 also needs the media manager.
			ShowFileManager.RegisterModelUpdater(new ContentModelUpdater(m_modelLifetimeManager.LayoutModel, ((EngineCore)Engine).RuntimeContent.RegisteredTypes));
			ShowFileManager.RegisterModelUpdater(new ContentModelUpdaterV3());
			ShowFileManager.RegisterModelUpdater(new ContentModelUpdaterV4(MediaManager));
			ShowFileManager.RegisterModelUpdater(new ContentModelUpdaterV5());
			ShowFileManager.RegisterModelUpdater(new ContentModelUpdaterV6());

			// Resolved from the main Autofac scope with the devices manager passed as a typed
			// parameter for IDevicesManager. It is enabled at once; Cleanup disables it but leaves
			// the reference.
			SymplTraceRepository = Autofac.ResolutionExtensions.Resolve<SymplTraceRepository>(IoC.MainLifetimeScope, new TypedParameter(typeof(IDevicesManager), DevicesManager));
			SymplTraceRepository.IsEnabled = true;

			ShowFileManager.RegisterModelObserver(RdmModelManager);

			// The TIUSB manager is always resolved but enabled only when its service is available,
			// with Enable receiving false. Cleanup disables and disposes it in either case.
			TiUsbManager = Autofac.ResolutionExtensions.Resolve<TiUsbManager>(IoC.MainLifetimeScope);
			if(TiUsbManager.IsServiceAvailable())
			{
				m_defaultLog.Info("TIUSB driver available");
				TiUsbManager.Enable(false);
			}

			RegisterDafaultPropertyFactories();

			InitializeENetManager();

			// Only the DMX, DALI and serial repositories are initialized here. Cleanup disposes
			// these and the other interface repositories.
			DmxInterfaceRepository.Initialize();
			DaliInterfaceRepository.Initialize();
			SerialInterfaceRepository.Initialize();

			((MediaImagePropertyType)MediaImageProperty.Type).MediaManager = MediaManager;
			((MediaVideoPropertyType)MediaVideoProperty.Type).MediaManager = MediaManager;
			((MediaVideoSourcePropertyType)MediaVideoSourceProperty.Type).VideoSourceInterfaceTypes = VideoSourceInterfaceTypes;
			((MediaVideoSourcePropertyType)MediaVideoSourceProperty.Type).DescriptorProvider = Autofac.ResolutionExtensions.Resolve<IVideoSourceDescriptorProvider>(IoC.MainLifetimeScope);
			((MediaVideoSourcePropertyType)MediaVideoSourceProperty.Type).SystemModel = m_modelLifetimeManager.SystemModel;

			// The last argument is true when the hardware base lacks the Sixteen flag. The
			// observer is then registered with the show file manager.
			ContentModelObserver = new ContentModelObserver(m_modelLifetimeManager.DesignTimeContent, (EngineCore)Engine, DateTimeProvider, !m_hardwareBase.HasFlag(SympholightHardwareBase.Sixteen));
			ShowFileManager.RegisterModelObserver(ContentModelObserver);
			
			// The render side the DALI manager, the layout observer, the admin pages and the cue
			// blocks take: channel groups and layouts of the layout model, the output pipeline with
			// its sequencer, and the DMX renderers.
			ChannelGroupsManager = new ChannelGroupSpecsManager(m_modelLifetimeManager.LayoutModel);
			LayoutManager = new LayoutManager(m_modelLifetimeManager.LayoutModel);
			// Two pipelines run on the same engine. Output feeds the live sequencer, the DALI
			// module and the playback page. Setup is taken only by the DALI module.
			OutputPipeline = new ContentRenderPipeline("Output", (EngineCore)Engine);
			// The live sequencer wraps the output pipeline's sequencer over design-time and
			// runtime content. PlayCueRuntimeBlockFactory later receives it.
			OutputSequencer = new LiveModelSequencer(OutputPipeline.Sequencer, m_modelLifetimeManager.DesignTimeContent, ((EngineCore)Engine).RuntimeContent, false);
			DmxRenderer = new DmxRenderer(_dmxUniverseMerger);
			TestingToolDmxRenderer = new TestingToolDmxRenderer(_dmxUniverseMerger);

			SetupPipeline = new ContentRenderPipeline("Setup", (EngineCore)Engine);
			// The DALI module takes both pipelines and two channel spec managers over the system
			// model: one for DaliBallastFuncSpec.Class and one for DaliOsmInputFuncSpec.Class.
			DaliEngineModule = new DaliEngineModule(SetupPipeline, OutputPipeline, m_modelLifetimeManager.SystemModel, new ChannelSpecsManager(m_modelLifetimeManager.SystemModel, DaliBallastFuncSpec.Class), new ChannelSpecsManager(m_modelLifetimeManager.SystemModel, DaliOsmInputFuncSpec.Class));
			// The engine runs no modules of its own, so the DALI module is started here.
			DaliEngineModule.Initialize();

			// Built from the layout-side objects above, the DALI module, the show file manager and
			// the data collector, so it must come after all of them.
			SympholightDaliManager = new ExternalDaliManager(m_modelLifetimeManager.SystemModel, m_modelLifetimeManager.LayoutModel, DaliInterfaceRepository, DevicesManager, ChannelGroupsManager, DaliEngineModule, ShowFileManager, DataCollector, DateTimeProvider);
			
			ShowFileManager.RegisterModelObserver(LayoutManager); //needs to be called after Symplight Dali Manager is initialized

			// Back-references are closed after construction: the DALI module and the IoC-held
			// access provider both point at the new manager.
			DaliEngineModule.ExternalDaliManager = SympholightDaliManager;
			var daliAccessProviderSymplight = IoC.Get<IDaliAccessProvider>();
			daliAccessProviderSymplight.DaliManager = SympholightDaliManager;
			
			// Takes the serial repository initialized above. The Modbus design-time and runtime
			// block factories receive this manager later.
			SympholightModbusManager = new ExternalModbusManager(ShowFileManager, DevicesManager, m_modelLifetimeManager.SystemModel, SerialInterfaceRepository);

			// These four steps use the managers built above. InitializeSequenceableObjects comes
			// last among them, because its block factories take the DALI, Modbus and RDM managers,
			// the cache and interface repositories, and the output sequencer.
			SetupDevicesRepositories();
			InitilaizeCustomizableObjects((EngineCore)Engine);
			InitializeLayoutModelAndEngine();
			InitializeSequenceableObjects(((EngineCore)Engine).RuntimeContent);

			
			// On the new engine path, the blockstore and the render engine are started
			// independently, and each failure is only logged. A null system from IoC counts as a
			// failure for both.
			if (m_configuration.UsesNewEngine)
			{
				// Initialize new engine
				m_distributedLightingSystem = IoC.Get<IDistributedLightingSystem>();
				// Blockstore success is tracked on its own, because it alone decides whether the
				// old device management is muted and the repository observers are activated.
				bool blockstoreStarted = false;
				if (m_distributedLightingSystem == null || !m_distributedLightingSystem.StartDatabase())
				{
					m_defaultLog.Error("New engine startup: Failed to start blockstore");
				}
				else
				{
					blockstoreStarted = true;
				}

				if (m_distributedLightingSystem == null || !m_distributedLightingSystem.StartRenderEngine())
				{
					m_defaultLog.Error("New engine startup: Failed to start render engine");
				}

				// The repository observers depend only on the blockstore having started. A render
				// engine failure alone does not prevent them.
				if (blockstoreStarted)
				{
					// Disable usage of old device management that is not utilized by the new engine
					DevicesManager.SetMuted(true);

					// Activate crosswirings and canvas arrangement observers for new engine

					m_controllerRepositorySystemModelObserver = new ControllerRepositorySystemModelObserver(m_modelLifetimeManager.SystemModel);
					m_fixtureRepositorySystemModelObserver = new FixtureRepositorySystemModelObserver(m_modelLifetimeManager.SystemModel);
		
					m_layoutRepositoryLayoutModelObserver = new LayoutRepositoryLayoutModelObserver(m_modelLifetimeManager.LayoutModel);
					m_fixtureRepositoryLayoutModelObserver = new FixtureRepositoryLayoutModelObserver(m_modelLifetimeManager.LayoutModel);

					m_effectRepositoryContentObserver = new EffectRepositoryContentObserver(m_modelLifetimeManager.DesignTimeContent);

					m_controllerRepositorySystemModelObserver.Activate();
					m_fixtureRepositorySystemModelObserver.Activate();

					m_layoutRepositoryLayoutModelObserver.Activate();
					m_fixtureRepositoryLayoutModelObserver.Activate();

					m_effectRepositoryContentObserver.Activate();
				}
			}

			//Setup singleinstancecontrol
			if(!m_hardwareBase.HasFlag(SympholightHardwareBase.Template))
			{
				// Skipped on Template hardware. Later command arguments go to
				// SingleInstanceControl_NewCommandArgsReady, which ignores them until
				// m_initialized is set at the end of this method.
				ISingleInstanceControl singleInstanceControl = IoC.Get<ISingleInstanceControl>();
				singleInstanceControl.NewCommandArgsReady += SingleInstanceControl_NewCommandArgsReady;
			}

			// Must precede SetupRestApi, whose media library handler and administrative pages take
			// BackupManager.
			SetupBackupManager();

			//Setup web server
			SetupRestApi();
			// The static file host is set up after the REST server. Both consult PortConflict and
			// leave their host stopped when it reports a conflict.
			SetupWebApi();

			// Modules start only after the core, show file manager and web servers exist. A
			// failure is logged, and the remaining modules still start.
			foreach(var module in m_modules)
			{
				if(!module.Start())
				{
					m_defaultLog.Error("Failed to start module " + module.Name);
				}
				else
				{
					m_defaultLog.Info("Successfully started module " + module.Name);
				}
			}

			// Set only after every step has run. The early return at the top of the method depends
			// on it.
			m_initialized = true;
			m_defaultLog.Info("CoreLifetimeManager initialized");
			
			return true;
		}

		/// <summary>
		/// Tears down roughly in reverse dependency order: engine, workflow runtime, UDP and web
		/// services, device repositories and managers, remaining references, model reset,
		/// new-engine observers, modules, platform services and finally the new engine. Most
		/// disposable members are null-checked, disposed and set to null.
		/// </summary>
		internal void Cleanup()
		{
			if(Engine != null)
			{
				// The engine is stopped before its runtime content is reset. It is then set to
				// null, so a second Cleanup skips this block.
				Engine.Stop();
				((EngineCore)Engine).RuntimeContent.Reset();
				Engine = null;
			}

			// Unsubscribed before the web hosts are stopped below, so configuration changes no
			// longer reach them.
			m_configuration.ConfigurationChanged -= Configuration_ConfigurationChanged;

            // Disabled before disposed. ENet follows the same order and is disposed only if its
            // implementation is IDisposable.
            TiUsbManager?.Disable();
            TiUsbManager?.Dispose();

            ENetManager?.Disable();
            (ENetManager as IDisposable)?.Dispose();

			// The runtime workflow model, its updater and the scheduler are released in this
			// order, the reverse of their use in InitializeSequenceableObjects.
			if(RuntimeWorkflowModel != null)
			{
				RuntimeWorkflowModel.Dispose();
				RuntimeWorkflowModel = null;
			}

			if(WorkflowRuntimeUpdater != null)
			{
				WorkflowRuntimeUpdater.Dispose();
				WorkflowRuntimeUpdater = null;
			}

			if(WorkflowScheduler != null)
			{
				WorkflowScheduler.Deinitialize();
				WorkflowScheduler = null;
			}

			// Static slot cleanup, run after the workflow model, updater and scheduler are
			// released. It pairs with VariableSlotId.Initialize in InitializeSequenceableObjects.
			Workflow.Blocks.Rdm.Model.VariableSlotId.Cleanup();

			if(UdpClientManager != null)
			{
				UdpClientManager.Dispose();
				UdpClientManager = null;
			}

			if(UdpSocketPool != null)
			{
				UdpSocketPool.Dispose();
				UdpSocketPool = null;
			}

			// Plain references are dropped here. The channel manager factories are cleared through
			// a static call on ContentRenderPipeline.
			ScriptManager = null;

			ContentRenderPipeline.ClearChannelManagerFactories();
			OutputPipeline = null;
			DmxRenderer = null;
			DmxDispatcher = null;
			TestingToolDmxRenderer = null;
			DmxInterfaceMap = null;
			OutputSequencer = null;
			ChannelGroupsManager = null;

			if(ControllerTemperatureProvider != null)
			{
				ControllerTemperatureProvider.Dispose();
				ControllerTemperatureProvider = null;
			}

			//Web api service
			if(WebServer != null)
			{
				// The HttpServer built in SetupRestApi is disposed before the web host
				// integrations are stopped.
				WebServer.Dispose();
				WebServer = null;
			}

			// The property pattern is true only for a non-null integration whose IsRunning is
			// true, so an integration that was never resolved is skipped.
			if(m_staticFileWebHostBuilderIntegration is { IsRunning: true })
			{
				m_staticFileWebHostBuilderIntegration.Stop();
			}

			if(m_restWebHostBuilderIntegration is { IsRunning: true })
			{
				m_restWebHostBuilderIntegration.Stop();
			}

			LayoutManager = null;
			PackageManager = null;

			// Each interface repository is disposed and set to null. The null checks make a second
			// Cleanup skip them.
			if(DmxInterfaceRepository != null)
			{
				DmxInterfaceRepository.Dispose();
				DmxInterfaceRepository = null;
			}

			if(AnalogIoInterfaceRepository != null)
			{
				AnalogIoInterfaceRepository.Dispose();
				AnalogIoInterfaceRepository = null;
			}

			if(RelayInterfaceRepository != null)
			{
				RelayInterfaceRepository.Dispose();
				RelayInterfaceRepository = null;
			}

			if(EBusInterfaceRepository != null)
			{
				EBusInterfaceRepository.Dispose();
				EBusInterfaceRepository = null;
			}

			if(SerialInterfaceRepository != null)
			{
				SerialInterfaceRepository.Dispose();
				SerialInterfaceRepository = null;
			}

			if(DigitalInputInterfaceRepository != null)
			{
				DigitalInputInterfaceRepository.Dispose();
				DigitalInputInterfaceRepository = null;
			}

			if(DaliInterfaceRepository != null)
			{
				DaliInterfaceRepository.Dispose();
				DaliInterfaceRepository = null;
			}

			// The DALI engine module is deinitialized before the DALI manager it references is
			// disposed.
			DaliEngineModule?.Deinitialize();
			DaliEngineModule = null;
			if(SympholightDaliManager != null)
			{
				SympholightDaliManager.Dispose();
				SympholightDaliManager = null;
			}

			if(SympholightModbusManager != null)
			{
				SympholightModbusManager.Dispose();
				SympholightModbusManager = null;
			}

			// The RDM observer block updater manager is disposed before the RDM manager and the
			// RDM model manager it was built on.
			if(RdmObserverBlockUpdaterManager != null)
			{
				RdmObserverBlockUpdaterManager.Dispose();
				RdmObserverBlockUpdaterManager = null;
			}

			if(SympholightRdmManager != null)
			{
				SympholightRdmManager.Dispose();
				SympholightRdmManager = null;
			}

			if(RdmModelManager != null)
			{
				RdmModelManager.Dispose();
				RdmModelManager = null;
			}
			
			// The SymplTrace repository is only disabled, matching the IsEnabled = true set in
			// Initialize. It is neither disposed nor set to null here.
			if(SymplTraceRepository != null)
			{
				SymplTraceRepository.IsEnabled = false;
			}

			if(SymplTraceInterfaceRepository != null)
			{
				SymplTraceInterfaceRepository.Dispose();
				SymplTraceInterfaceRepository = null;
			}
			
			if(ModbusTcpInterfaceRepository != null)
			{
				ModbusTcpInterfaceRepository.Dispose();
				ModbusTcpInterfaceRepository = null;
			}

			if(ModbusSerialInterfaceRepository != null)
			{
				ModbusSerialInterfaceRepository.Dispose();
				ModbusSerialInterfaceRepository = null;
			}

			if (CacheManager != null)
			{
				CacheManager.Dispose();
				CacheManager = null;
			}

			//IDevicesManager
			DevicesManager = null;
			// The remaining references are dropped without being disposed here.
			ShowFileManager = null;
			ContentModelObserver = null;
			TiUsbManager = null;
			ENetManager = null;
			RemoteInstanceManager = null;
			DataCollector = null;
			SympholightRdmManager = null;
			DirectXCapsUi = null;

			m_fadeTimeValidator?.Cleanup();

			// The models are reset and the flag cleared only after the managers built on those
			// models are gone.
			m_modelLifetimeManager.Reset();
			m_initialized = false;

			// New-engine observers are deactivated whether or not they were created. The
			// null-conditional calls skip the ones that were not.
			m_controllerRepositorySystemModelObserver?.Deactivate();
			m_fixtureRepositoryLayoutModelObserver?.Deactivate();
			m_layoutRepositoryLayoutModelObserver?.Deactivate();
			m_fixtureRepositorySystemModelObserver?.Deactivate();
			m_effectRepositoryContentObserver?.Deactivate();

			// All modules are stopped before any is disposed. The cast in the next loop requires
			// every module to implement IDisposable.
			foreach(var module in m_modules)
			{
				if(!module.Stop())
				{
					m_defaultLog.Error("Failed to stop module " + module.Name);
				}
				else
				{
					m_defaultLog.Info("Successfully stopped module " + module.Name);
				}
			}

			foreach(var module in m_modules)
			{
				((IDisposable)module).Dispose();
				m_defaultLog.Info("Disposed " + module.Name);
			}

			// Mirrors the platform test at the start of Initialize.
			if(Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				IoC.Get<ServiceRunner>().Dispose();
			}
			else
			{
				IoC.Get<InstanceRepositoryPool>().IsEnabled = false;
			}

			// Stops the new engine in the same order it was started: database first, then the
			// render engine.
			m_distributedLightingSystem?.StopDatabase();
			m_distributedLightingSystem?.StopRenderEngine();
		}

		/// <summary>
		/// Reports a conflict when both servers share a port, when REST HTTP is enabled and either
		/// port is 5000, or when REST HTTPS is enabled and either port is 5001. Example: web 8080
		/// and static 8080 give true. Web 8080 and static 5001 give true with HTTPS enabled and
		/// false with it disabled.
		/// </summary>
		private bool PortConflictLogic()
		{
			if(m_configuration.WebserverPort == m_configuration.StaticFileWebserverPort)
			{
				return true;
			}

			if(m_configuration.EnableRestHttp)
			{
				if(m_configuration.WebserverPort == 5000 || m_configuration.StaticFileWebserverPort == 5000)
				{
					return true;
				}
			}

			if(m_configuration.EnableRestHttps)
			{
				if(m_configuration.WebserverPort == 5001 || m_configuration.StaticFileWebserverPort == 5001)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Logs the new DirectX capability level at a matching severity: Fatal for Unsupported,
		/// Warn for TooLowPerformance and Info for the three usable levels. Any other value is not
		/// logged. Initialize also calls this handler once directly.
		/// </summary>
		private void DirectXCapsUi_EventDirectXSurfaceLost(object sender, Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<DirectXCapabilities> e)
		{
			switch(e.NewValue)
			{
				case DirectXCapabilities.Unsupported:
					m_defaultLog.Fatal("DirectX is not supported by this platform. All rendering and deployment of content to DMX capable devices will be disabled (even without license infringements have occurred).");
					break;
				case DirectXCapabilities.TooLowPerformance:
					m_defaultLog.Warn("DirectX device supports less than 10 frames per second averaged over dozens of frames. Rendering is not supported by this platform.");
					break;
				case DirectXCapabilities.Software:
					m_defaultLog.Info("Platform supports DirectX using software emulation. Rendering on this platform is possible but impacts performance. Use a different DirectX device to avoid performance impacts.");
					break;
				case DirectXCapabilities.Hardware2D:
					m_defaultLog.Info("Platform supports DirectX accelerated 2D rendering. Rendering 3D content using software emulation is possible but impacts performance. Use a device capable of 3D acceleration for high performance rendering.");
					break;
				case DirectXCapabilities.Hardware2D3D:
					m_defaultLog.Info("Platform supports DirectX accelerated 2D and 3D rendering.");
					break;
			}
		}

		/// <summary>
		/// Loads a show file named in new command-line arguments, but only after initialization and
		/// only for non-blank input. The work runs on the synchronization target.
		/// </summary>
		private void SingleInstanceControl_NewCommandArgsReady(object sender, ValueEventArgs<string> e)
		{
			if(m_initialized && !string.IsNullOrWhiteSpace(e.Value))
			{
				// ExecuteSynchronized receives the local function, which reads e.Value when it
				// runs.
				SynchronizationTarget.ExecuteSynchronized(SetFileFromCommandLineArgs);
			}

			void SetFileFromCommandLineArgs()
			{
				string filename = null;

				// For quoted input, the file name is the text between the leading quote and the
				// next quote. For example, "C:\shows\a.show" -x gives C:\shows\a.show. Without a
				// closing quote the name stays null and nothing is loaded.
				if(e.Value.StartsWith("\"", StringComparison.Ordinal))
				{
					int actPos = e.Value.IndexOf("\"", 1, StringComparison.Ordinal);
					if(actPos > -1)
					{
						filename = e.Value.Substring(1, actPos - 1);
					}
				}
				else
				{
					// Unquoted input that contains no space is used whole as the file name.
					var indexOfFirstWhitespace = e.Value.IndexOf(" ", StringComparison.Ordinal);
					filename = indexOfFirstWhitespace > -1 ? e.Value.Substring(indexOfFirstWhitespace) : e.Value;
				}

				// A name that does not exist as a file is ignored, and no error is reported.
				if(filename != null && File.Exists(filename))
				{
					ShowFileManager.LoadFromFile(filename);
				}
			}
		}

		/// <summary>
		/// Ignores senders that are not ISympholightConfigurationInternal. A web host is started or
		/// stopped only when its enabled flag and running state disagree, so repeated events with
		/// the same flags leave the hosts alone.
		/// </summary>
		private void Configuration_ConfigurationChanged(object sender, EventArgs e)
		{
			var config = sender as ISympholightConfigurationInternal;
			// Local copy of DataCollector, which Cleanup sets to null.
			var dataCollector = DataCollector;
			if(config != null)
			{
				if(config.IsStaticFileHostingEnabled && !m_staticFileWebHostBuilderIntegration.IsRunning)
				{
					// Started with a single empty argument, the same call SetupWebApi makes.
					m_staticFileWebHostBuilderIntegration.Start(new[] { "" });
				}
				else if (!config.IsStaticFileHostingEnabled && m_staticFileWebHostBuilderIntegration.IsRunning)
				{
					m_staticFileWebHostBuilderIntegration.Stop();
				}
				if(config.IsWebserverEnabled && !m_restWebHostBuilderIntegration.IsRunning)
				{
					m_restWebHostBuilderIntegration.Start(new[] { "" });
				}
				else if(!config.IsWebserverEnabled && m_restWebHostBuilderIntegration.IsRunning)
				{
					m_restWebHostBuilderIntegration.Stop();
				}
				if(dataCollector != null)
				{
					// The target is rebuilt only when its configuration string differs ordinally
					// from the new one. A null target counts as different unless the new
					// configuration is also null.
					if(!string.Equals(dataCollector.Target?.Configuration, config.DataCollectionConfiguration, StringComparison.Ordinal))
					{
						dataCollector.Target = DataTarget.CreateFromConfigData(config.DataCollectionConfiguration);
					}
				}
			}
		}

		/// <summary>
		/// Runs ReloadCurrentShowUnmodified through the synchronization target.
		/// </summary>
		private void engineCore_Failed(object sender, EventArgs e)
		{
			SynchronizationTarget.ExecuteSynchronized(ReloadCurrentShowUnmodified);
		}

		/// <summary>
		/// Chooses between unloading the show and only signalling an error. Both actions run
		/// through the synchronization target.
		/// </summary>
		private void Engine_RecurringErrorOccurred(object sender, EventArgs e)
		{
			if(Engine.UnloadShowOnError == true)
			{
				SynchronizationTarget.ExecuteSynchronized(UnloadCurrentShow);
			}
			else
			{
				SynchronizationTarget.ExecuteSynchronized(HandleError);
			}
		}

		/// <summary>
		/// Rejects null. Duplicates are not checked, so a listener added twice is polled twice.
		/// </summary>
		private void RegisterRuntimeControlListener(IRuntimeTask listener)
		{
			if(listener == null) throw new ArgumentNullException(nameof(listener));
			m_runtimeControlListenerList.Add(listener);
		}

		/// <summary>
		/// Builds the administrative web UI as nine menus, each given its pages, and adds them in a
		/// fixed order. docsWebUiFilesHandler is null when no docs folder exists, and it is passed
		/// on unchanged to the experimental menu's page.
		/// </summary>
		private void SetupAdministrativeWebUI(A.DirectoryRequestHandler docsWebUiFilesHandler)
		{
			// Replaces any earlier administrative UI object. Its menus are added at the end of
			// this method.
			AdministrativeWebUi = new A.ContentManager(PlatformFeatures);

			var networkConfiguration = new A.Menu("Network Configuration", string.Empty, false);
			// The status page takes BackupManager and DataCollector. This is why SetupRestApi,
			// which calls this method, runs after SetupBackupManager.
			networkConfiguration.AddModule(new Http.Service.StatusPage(m_hardwareBase, ENetSympholightDataProvider, DevicesManager, (EngineCore)Engine, ControllerTemperatureProvider, PlatformFeatures, BackupManager, DataCollector));
			networkConfiguration.AddModule(new Http.Handlers.Pages.ShowOverviewPage(ShowFileManager, m_modelLifetimeManager.SystemModel, m_modelLifetimeManager.LayoutModel, DevicesManager, ((EngineCore)Engine).RuntimeContent));
			networkConfiguration.AddModule(new A.NetworkInterfacesPage());

			var projectManagement = new A.Menu("Project Management", "Manage your project (show file) from a remote managment system", true);
			projectManagement.AddModule(new Http.Handlers.Pages.ShowImportExportPage(ShowFileManager, SynchronizationTarget, PathHelper, m_modelLifetimeManager, BackupManager));
			projectManagement.AddModule(new Http.Handlers.Pages.ShowDownloadPage(ShowFileManager, SynchronizationTarget, m_modelLifetimeManager));
			projectManagement.AddModule(new Http.Handlers.Pages.StoragePage(ShowFileManager, SynchronizationTarget, MediaManager));

			var sceneConfiguration = new A.Menu("Engine Configuration", "Configures render engine", true);
			sceneConfiguration.AddModule(new A.StandardTorverexGraphManagementController(((EngineCore)Engine).RuntimeContent));

			var playbackConfiguration = new A.Menu("Playback Configuration", "Configures playback", true);
			// Reads OutputPipeline.Sequencer, so the output pipeline must already exist.
			playbackConfiguration.AddModule(new A.NextLevelPlaylistController(((EngineCore)Engine).RuntimeContent, OutputPipeline.Sequencer));

			var devicesFunctions = new A.Menu("Devices governance", "Device related function", true);
			devicesFunctions.AddModule(new A.DevicesPage(DevicesManager));
			devicesFunctions.AddModule(new Http.Handlers.Pages.ConnectedDevicesPage(DevicesManager));

			var systemConfiguration = new A.Menu("System Functions", "Controls base OS", false);
			systemConfiguration.AddModule(new A.SystemSettingsPage(m_configuration, PathHelper, Engine, DataCollector, m_modelLifetimeManager.LayoutModel));
			systemConfiguration.AddModule(new Http.Service.DateTimeSettingsPage(m_configuration, PathHelper, PlatformFeatures, DateTimeProvider));
			systemConfiguration.AddModule(new Http.Handlers.Pages.WebServerSettingsPage(m_configuration, PathHelper, m_userAuthorization));
			systemConfiguration.AddModule(new Http.Actions.Pages.Settings.Network.NetworkSettingsAction(m_hardwareBase, m_configuration, PathHelper));
			systemConfiguration.AddModule(new A.BackupSettingsPage(m_configuration, SynchronizationTarget, PathHelper, BackupManager));

			var dmxFunctions = new A.Menu("DMX Control Functions", "Controls Symplight compatible lighting equipment", true);
			dmxFunctions.AddModule(new A.NetworkPortSettingsPage(PlatformFeatures));
			dmxFunctions.AddModule(new A.ArtNetSettingsPage(m_configuration, PathHelper));
			dmxFunctions.AddModule(new Http.Pages.SacnSettingsPage(m_configuration, PathHelper));
			dmxFunctions.AddModule(new A.InterfaceFilterSettingsPage(m_configuration, PathHelper, ENetManager));
			dmxFunctions.AddModule(new A.NetworkInterfacesPage());

			var videoManagement = new A.Menu("Direct Output Configuration", "Manages direct output to monitor via DirectX", true);
			videoManagement.AddModule(new A.YTS(DirectXCapsUi));
			videoManagement.AddModule(new A.DTS());
			videoManagement.AddModule(new A.MTS());

			var videoManagementExperimental = new A.Menu("Direct Output Experimental", "Tweaks direct output to monitor via DirectX", true);
			videoManagementExperimental.AddModule(new A.ManagementPage(PlatformFeatures, docsWebUiFilesHandler));

			AdministrativeWebUi.AddMenu(networkConfiguration);
			AdministrativeWebUi.AddMenu(projectManagement);
			AdministrativeWebUi.AddMenu(sceneConfiguration);
			AdministrativeWebUi.AddMenu(playbackConfiguration);
			AdministrativeWebUi.AddMenu(devicesFunctions);
			AdministrativeWebUi.AddMenu(systemConfiguration);
			AdministrativeWebUi.AddMenu(dmxFunctions);
			AdministrativeWebUi.AddMenu(videoManagement);
			AdministrativeWebUi.AddMenu(videoManagementExperimental);
		}

		/// <summary>
		/// Builds a private Autofac container, separate from the main IoC scope. It holds the
		/// attribute accessor types, the shared services as instances and BackupManager as a type.
		/// One BackupManager is then resolved and given the backup settings from the configuration.
		/// </summary>
		private void SetupBackupManager()
		{
			var showFileTransferUtil = new ShowFileTransferUtil(SynchronizationTarget, ShowFileManager, MediaManager);

			var builder = new ContainerBuilder();
			builder.RegisterType<AttributeAccessor<bool>>().As<IAttributeAccessor<bool>>();
			builder.RegisterType<AttributeAccessor<int>>().As<IAttributeAccessor<int>>();
			builder.RegisterType<AttributeAccessor<string>>().As<IAttributeAccessor<string>>();
			builder.RegisterType<AttributeAccessor<IPAddress>>().As<IAttributeAccessor<IPAddress>>();
			builder.RegisterType<AttributeAccessor<BackupStatus>>().As<IAttributeAccessor<BackupStatus>>();
			builder.RegisterInstance(ENetSympholightDataProvider).As<IENetSympholightDataProvider>();
			builder.RegisterInstance(showFileTransferUtil).As<IShowFileTransferUtil>();
			builder.RegisterInstance(m_configuration).As<ISympholightConfigurationInternal>();
			// ShowFileManager and PathHelper are registered as their concrete types. The casts
			// throw InvalidCastException if other implementations were injected.
			builder.RegisterInstance((SympholightCore.ShowManagement.Persistence.ShowFileManager)ShowFileManager).As<SympholightCore.ShowManagement.Persistence.ShowFileManager>();
			builder.RegisterInstance((PathHelper)PathHelper).As<PathHelper>();
			builder.RegisterInstance(SynchronizationTarget).As<ISynchronizationTarget>();
			builder.RegisterType<BackupManager>().As<IBackupManager>();

			var container = builder.Build();
			// Kept in a field; BackupManager is resolved from this scope.
			m_backupConnectionScope = container.BeginLifetimeScope();

			BackupManager = m_backupConnectionScope.Resolve<IBackupManager>();
			BackupManager.IsMaster = m_configuration.IsBackupMaster;
			BackupManager.ShowFile = m_configuration.BackupProjectFilePath;
			BackupManager.PartnerAddress = m_configuration.GetBackupPartnerAddress();
			// Enabled is applied last, after the master role, show file and partner address are
			// set.
			BackupManager.Enabled = m_configuration.IsBackupEnabled;
		}

		/// <summary>
		/// Resolves the static file host by key and starts it when hosting is enabled and
		/// PortConflict is false. When hosting is enabled but ports conflict, it only logs to the
		/// path logger. Configuration_ConfigurationChanged can later start or stop the host.
		/// </summary>
		private void SetupWebApi()
		{
			m_staticFileWebHostBuilderIntegration = IoC.Get<string, IWebHostBuilderIntegration>(WebHostBuilderIntegrationKeys.StaticFileWebserver);
			if (m_configuration.IsStaticFileHostingEnabled && !PortConflict)
			{
				m_staticFileWebHostBuilderIntegration.Start(new[] { "" });
			}
			else if (m_configuration.IsStaticFileHostingEnabled && PortConflict)
			{
				m_pathLog.Error("Could not start webserver to provide static file content. Disable function or adjust server port and try again.");
			}
		}

		// Paths of the built-in HTTP server's static folders, the content type their files without
		// a known extension get, and the package folder under the temporary path.
		private const string HttpPathDocs = "/docs/";
		private const string DocsDefaultDocument = "text/html";
		private const string HttpPathThirdPartyLicenses = "/thirdpartylicenses/";
		private const string ThirdPartyLicensesDefaultDocument = "text/html";
		private const string LinuxDocsApiBase = "/opt/sympholight/docs";
		private const string PackageManagerDirectoryName = "PackageManager";

		/// <summary>
		/// Resolves the REST web host and starts it unless ports conflict. It then builds the
		/// HttpServer with its handlers and the administrative UI, and starts that server only when
		/// the webserver is enabled. The HttpServer and its handlers are created even when the
		/// server stays stopped.
		/// </summary>
		private void SetupRestApi()
		{
			m_restWebHostBuilderIntegration = IoC.Get<string, IWebHostBuilderIntegration>(WebHostBuilderIntegrationKeys.Webserver);
			if (m_configuration.IsWebserverEnabled && !PortConflict)
			{ 
				// Started with one empty argument; Configuration_ConfigurationChanged makes the
				// same call.
				m_restWebHostBuilderIntegration.Start(new[] { "" });
			}
			else if (m_configuration.IsWebserverEnabled && PortConflict)
			{
				// Logged to both the default logger and the path logger.
				m_defaultLog.Error("Could not start webserver to provide remote control API. Disable function or adjust server port and try again.");
				m_pathLog.Error("Could not start webserver to provide remote control API. Disable function or adjust server port and try again.");
			}

			IPAddress ipAddress;
            // The bind address is the configured one only if it parses as an IP address; otherwise
            // it is IPAddress.Any, which prints as 0.0.0.0. A port of zero or below becomes 8081,
            // so 0 gives 8081 and 8080 stays 8080.
            WebServer = new HttpServer(m_userAuthorization)
            {
                NetworkInterface = IPAddress.TryParse(m_configuration.WebserverIpAddress, out ipAddress)
                ? m_configuration.WebserverIpAddress
                : IPAddress.Any.ToString(),
                Port = m_configuration.WebserverPort <= 0 ? 8081 : m_configuration.WebserverPort,
                Realm = "VCM", // "Realm" is "id" for challenge/response uid (MD5 key), has no meaning (except for the user who may see "realm" in http prompt)
            };

			// A user is added only when a password is set. An empty user name falls back to api.
			if(!string.IsNullOrEmpty(m_configuration.Password))
            {
                WebServer.AddUser(!string.IsNullOrEmpty(m_configuration.Username) ? m_configuration.Username : "api",
                                    m_configuration.Password);
            }

			// This handler works in the same exclusive temp PackageManager folder that
			// ActionPadLibrary uses, and it is also passed to the API root handler.
			var packagingUtil = new WebTouch.WebTouchActionPadHandler(((EngineCore)Engine).RuntimeContent, MediaManager, ShowFileManager, PathHelper.GetPath(RootPathKind.Temp, VersionedPath.Exclusive, PackageManagerDirectoryName));

			// Handlers are added in this order. The API root handler comes last and receives the
			// packaging handler, the administrative UI and the docs handler.
			WebServer.AddHandler(new PublicFileHandler());
            WebServer.AddHandler(packagingUtil);
			WebServer.AddHandler(new A.UpnPWebApiService(((EngineCore)Engine).RuntimeContent));
			WebServer.AddHandler(new Http.Content.HttpMediaLibraryHandler(ShowFileManager, MediaManager, SynchronizationTarget, PathHelper, BackupManager));

			// Stays null unless a docs folder exists, and is passed on to the administrative UI
			// and the API root handler even when null.
			A.DirectoryRequestHandler docsWebUiFilesHandler = null;
			var docsFolder = this.m_staticFilesDirectoryPath;
			// On the two Linux hardware bases the docs come from a fixed path; elsewhere they come
			// from the directory set in the constructor.
			if(this.m_hardwareBase == SympholightHardwareBase.EpixPoweredByLinux || this.m_hardwareBase == SympholightHardwareBase.SixteenPoweredByLinux)
			{
				docsFolder = LinuxDocsApiBase;
			}
			if(Directory.Exists(docsFolder))
			{
			    docsWebUiFilesHandler = new A.DirectoryRequestHandler(docsFolder, HttpPathDocs, true, true, DocsDefaultDocument);
				WebServer.AddHandler(docsWebUiFilesHandler);
			}

			// The administrative UI is built here, after BackupManager exists, and then added as a
			// handler.
			SetupAdministrativeWebUI(docsWebUiFilesHandler);
			WebServer.AddHandler(AdministrativeWebUi);

			// Third-party license documents are served only if the platform reports a path and
			// that folder exists.
			if (!string.IsNullOrEmpty(PlatformFeatures.ThirdPartyLicensesDocumentPath) && Directory.Exists(PlatformFeatures.ThirdPartyLicensesDocumentPath))
			{
				WebServer.AddHandler(new A.DirectoryRequestHandler(PlatformFeatures.ThirdPartyLicensesDocumentPath, HttpPathThirdPartyLicenses, false, true, ThirdPartyLicensesDefaultDocument));
			}
			
			WebServer.AddHandler(new A.ApiRootHandler(packagingUtil, AdministrativeWebUi, docsWebUiFilesHandler, ENetSympholightDataProvider, PlatformFeatures));

			if (m_configuration.IsWebserverEnabled)
			{
				// The URL ACL is checked right before starting. An HttpException from Start is
				// logged and leaves the server stopped; other exceptions propagate out of
				// Initialize.
				HttpServerConfigHelper.EnsureValidUrlAcl(m_configuration);

				try
				{
					WebServer.Start();
				}
				catch(HttpException ex)
				{
					m_defaultLog.Error("Failed to start the web server.", ex);
				}
			}
		}

		/// <summary>
		/// Registers initializers on the design-time content, so new blended color, intensity and
		/// RGBW effects get the matching Normal blend method as their blend mode property.
		/// </summary>
		private void RegisterDafaultPropertyFactories()
		{
			// The initializer variable is reused for each of the three effect classes.
			DesignTimeContentObjectInitializer initializer = new ClassBasedDesignTimeContentObjectInitializer(BlendedColorEffect.Class);
			initializer.AddPropertyInitializer(BlendedEffect.PropertyNameBlendmode,
						new DesignTimeContentObjectPropertyInitializer(NormalColorBlendMethod.Type));
			this.m_modelLifetimeManager.DesignTimeContent.RegisterInitializer(initializer);

			initializer = new ClassBasedDesignTimeContentObjectInitializer(BlendedIntensityEffect.Class);
			initializer.AddPropertyInitializer(BlendedEffect.PropertyNameBlendmode,
						new DesignTimeContentObjectPropertyInitializer(NormalIntensityBlendMethod.Type));
			this.m_modelLifetimeManager.DesignTimeContent.RegisterInitializer(initializer);

			initializer = new ClassBasedDesignTimeContentObjectInitializer(BlendedRgbwEffect.Class);
			initializer.AddPropertyInitializer(BlendedEffect.PropertyNameBlendmode,
						new DesignTimeContentObjectPropertyInitializer(NormalRgbwBlendMethod.Type));
			this.m_modelLifetimeManager.DesignTimeContent.RegisterInitializer(initializer);
		}

		/// <summary>
		/// Builds the converter list for ProPhoto colors: the DMX RGB converter first, then one
		/// generic converter for each generic color profile, skipping the ProPhoto profile itself.
		/// </summary>
		private static List<IConverter<ProPhotoColor>> GetGenericProPhotoColorConverters()
		{
			var list = new List<IConverter<ProPhotoColor>>
			{
				DmxRgbColorConverter.Instance,
			};

			// Example: three generic profiles, one of them the ProPhoto profile, give a list of
			// three converters, DMX RGB plus two generic ones.
			foreach(var colorProfile in ColorDefaults.GenericColorProfiles)
			{
				if(colorProfile == ProPhotoColorProfile.Profile)
				{
					continue;
				}

				list.Add(new GenericColorConverter(colorProfile));
			}

			return list;
		}

		/// <summary>
		/// Returns a list with a single DMX RGBW converter over the generic RGBW profile.
		/// </summary>
		private static List<IConverter<RgbwColor>> GetGenericRgbwColorConverters()
		{
			var list = new List<IConverter<RgbwColor>>();
			list.Add(new DmxRgbwColorConverter(ColorDefaults.GenericRgbwProfile));

			return list;
		}

		/// <summary>
		/// Creates and activates the RDM and DALI line observers, and activates the injected live
		/// devices observer. Only the DALI observer is registered with the show file manager.
		/// SympholightDaliManager and SympholightRdmManager must already be set.
		/// </summary>
		private void SetupDevicesRepositories()
		{
			var rdmObserver = new RdmShowTopologyObserver(m_modelLifetimeManager.SystemModel, SympholightRdmManager);
			var daliLineObserver = new A.DaliModelObserver(m_modelLifetimeManager.SystemModel, SympholightDaliManager);

			ShowFileManager.RegisterModelObserver(daliLineObserver);

			// Activation order is the RDM observer, then the live devices observer, then the DALI
			// line observer. The two new observers are local and not kept in fields.
			rdmObserver.Activate();
			m_liveDevicesObserver.Activate();
			daliLineObserver.Activate();

			m_defaultLog.Info("DALI and RDM System Active.");
		}

		/// <summary>
		/// Registers runtime factories on the engine's runtime content. First come sequences, 2D
		/// and 3D sequence items, trigger points, mutex groups, one content scene per value type,
		/// cues and fade configurations. Then come effects, blend methods, animations and show
		/// information.
		/// </summary>
		private void InitilaizeCustomizableObjects(EngineCore engine)
		{
			engine.RuntimeContent.Register(new Torverex.OldRenderEngine.Sequencer.Engine.SequenceFactory());
			// The sequence item factories share the engine pool, the buffer manager of their value
			// type, the multithreading setting and the clamped per-core bounds from the
			// constructor.
			engine.RuntimeContent.Register(new Torverex.OldRenderEngine.Effects.Engine.Sequencer.ColorEffect2DSequenceItemFactory(engine.Pool, ColorBufferManager, m_configuration.ExtendedMultiThreading, m_minimumRenderedFunctionsPerCore, m_maxRenderedFunctionsPerCore));
			engine.RuntimeContent.Register(new Torverex.OldRenderEngine.Effects.Engine.Sequencer.ColorEffect3DSequenceItemFactory(engine.Pool, ColorBufferManager, m_configuration.ExtendedMultiThreading, m_minimumRenderedFunctionsPerCore, m_maxRenderedFunctionsPerCore));
			engine.RuntimeContent.Register(new Torverex.OldRenderEngine.Effects.Engine.Sequencer.IntensityEffect2DSequenceItemFactory(engine.Pool, IntensityBufferManager, m_configuration.ExtendedMultiThreading, m_minimumRenderedFunctionsPerCore, m_maxRenderedFunctionsPerCore));
			engine.RuntimeContent.Register(new Torverex.OldRenderEngine.Effects.Engine.Sequencer.IntensityEffect3DSequenceItemFactory(engine.Pool, IntensityBufferManager, m_configuration.ExtendedMultiThreading, m_minimumRenderedFunctionsPerCore, m_maxRenderedFunctionsPerCore));
			engine.RuntimeContent.Register(new Torverex.OldRenderEngine.Effects.Engine.Sequencer.RgbwEffect2DSequenceItemFactory(engine.Pool, RgbwBufferManager, m_configuration.ExtendedMultiThreading, m_minimumRenderedFunctionsPerCore, m_maxRenderedFunctionsPerCore));
			engine.RuntimeContent.Register(new Torverex.OldRenderEngine.Effects.Engine.Sequencer.RgbwEffect3DSequenceItemFactory(engine.Pool, RgbwBufferManager, m_configuration.ExtendedMultiThreading, m_minimumRenderedFunctionsPerCore, m_maxRenderedFunctionsPerCore));
			engine.RuntimeContent.Register(new Torverex.OldRenderEngine.Sequencer.Engine.SequenceTriggerPointFactory());
			engine.RuntimeContent.Register(new Torverex.OldRenderEngine.Sequencer.Engine.MutexGroupFactory());
			// One scene factory per value type: ProPhoto color, HDR intensity and RGBW.
			engine.RuntimeContent.Register(new Torverex.OldRenderEngine.Effects.Engine.Scenes.ContentSceneFactory<ProPhotoColor>(ContentSceneTypes.ColorType));
			engine.RuntimeContent.Register(new Torverex.OldRenderEngine.Effects.Engine.Scenes.ContentSceneFactory<HdrIntensity>(ContentSceneTypes.IntensityType));
			engine.RuntimeContent.Register(new Torverex.OldRenderEngine.Effects.Engine.Scenes.ContentSceneFactory<RgbwColor>(ContentSceneTypes.RgbwType));
			engine.RuntimeContent.Register(new Torverex.OldRenderEngine.Sequencer.Engine.SequenceCueFactory());
			engine.RuntimeContent.Register(new Torverex.OldRenderEngine.Sequencer.Engine.FadeConfigurationFactory());
			// Effects, blend methods and animations are registered after the sequence factories
			// and before show information.
			RegisterEffectFactories(engine.RuntimeContent);
			RegisterBlendMethodFactories(engine.RuntimeContent);
			RegisterAnimationFactories(engine.RuntimeContent);
			engine.RuntimeContent.Register(new Torverex.OldRenderEngine.Sequencer.Engine.ShowInformationFactory(this.DateTimeProvider));
			this.m_defaultLog.Info("Customizable objects initialized");
		}

		/// <summary>
		/// Registers effect factories on the runtime content. Most families come in three spatial
		/// versions, double for 1D, Vector2D for 2D and Vector3D for 3D, each bound to the buffer
		/// manager of its output type.
		/// </summary>
		private void RegisterEffectFactories(RuntimeContent runtimeContent)
		{
			// Effect layers take no buffer manager; the layered effects below take the manager of
			// their value type.
			runtimeContent.Register(new EffectLayerFactory<double, HdrIntensity>(IntensityEffectLayer.Type1D));
			runtimeContent.Register(new EffectLayerFactory<Vector2D, HdrIntensity>(IntensityEffectLayer.Type2D));
			runtimeContent.Register(new EffectLayerFactory<Vector3D, HdrIntensity>(IntensityEffectLayer.Type3D));

			runtimeContent.Register(new EffectLayerFactory<double, ProPhotoColor>(ColorEffectLayer.Type1D));
			runtimeContent.Register(new EffectLayerFactory<Vector2D, ProPhotoColor>(ColorEffectLayer.Type2D));
			runtimeContent.Register(new EffectLayerFactory<Vector3D, ProPhotoColor>(ColorEffectLayer.Type3D));

			runtimeContent.Register(new EffectLayerFactory<double, RgbwColor>(RgbwEffectLayer.Type1D));
			runtimeContent.Register(new EffectLayerFactory<Vector2D, RgbwColor>(RgbwEffectLayer.Type2D));
			runtimeContent.Register(new EffectLayerFactory<Vector3D, RgbwColor>(RgbwEffectLayer.Type3D));

			runtimeContent.Register(new LayeredEffectFactory<double, HdrIntensity>(LayeredIntensityEffect.Type1D, IntensityBufferManager));
			runtimeContent.Register(new LayeredEffectFactory<Vector2D, HdrIntensity>(LayeredIntensityEffect.Type2D, IntensityBufferManager));
			runtimeContent.Register(new LayeredEffectFactory<Vector3D, HdrIntensity>(LayeredIntensityEffect.Type3D, IntensityBufferManager));

			runtimeContent.Register(new LayeredEffectFactory<double, ProPhotoColor>(LayeredColorEffect.Type1D, ColorBufferManager));
			runtimeContent.Register(new LayeredEffectFactory<Vector2D, ProPhotoColor>(LayeredColorEffect.Type2D, ColorBufferManager));
			runtimeContent.Register(new LayeredEffectFactory<Vector3D, ProPhotoColor>(LayeredColorEffect.Type3D, ColorBufferManager));

			runtimeContent.Register(new LayeredEffectFactory<double, RgbwColor>(LayeredRgbwEffect.Type1D, RgbwBufferManager));
			runtimeContent.Register(new LayeredEffectFactory<Vector2D, RgbwColor>(LayeredRgbwEffect.Type2D, RgbwBufferManager));
			runtimeContent.Register(new LayeredEffectFactory<Vector3D, RgbwColor>(LayeredRgbwEffect.Type3D, RgbwBufferManager));


			runtimeContent.Register(new BlendedIntensityEffectFactory<double>(BlendedIntensityEffect.Type1D, IntensityBufferManager));
			runtimeContent.Register(new BlendedIntensityEffectFactory<Vector2D>(BlendedIntensityEffect.Type2D, IntensityBufferManager));
			runtimeContent.Register(new BlendedIntensityEffectFactory<Vector3D>(BlendedIntensityEffect.Type3D, IntensityBufferManager));

			runtimeContent.Register(new BlendedColorEffectFactory<double>(BlendedColorEffect.Type1D, ColorBufferManager));
			runtimeContent.Register(new BlendedColorEffectFactory<Vector2D>(BlendedColorEffect.Type2D, ColorBufferManager));
			runtimeContent.Register(new BlendedColorEffectFactory<Vector3D>(BlendedColorEffect.Type3D, ColorBufferManager));

			runtimeContent.Register(new BlendedRgbwEffectFactory<double>(BlendedRgbwEffect.Type1D, RgbwBufferManager));
			runtimeContent.Register(new BlendedRgbwEffectFactory<Vector2D>(BlendedRgbwEffect.Type2D, RgbwBufferManager));
			runtimeContent.Register(new BlendedRgbwEffectFactory<Vector3D>(BlendedRgbwEffect.Type3D, RgbwBufferManager));

			// Channel transform effects take two buffer managers: the color or RGBW output manager
			// and the intensity manager.
			runtimeContent.Register(new RgbaChannelTransformEffectFactory<double>(RgbaChannelEffect.Type1D, ColorBufferManager, IntensityBufferManager));
			runtimeContent.Register(new RgbaChannelTransformEffectFactory<Vector2D>(RgbaChannelEffect.Type2D, ColorBufferManager, IntensityBufferManager));
			runtimeContent.Register(new RgbaChannelTransformEffectFactory<Vector3D>(RgbaChannelEffect.Type3D, ColorBufferManager, IntensityBufferManager));

			runtimeContent.Register(new ColorizeEffectFactory<double>(ColorizeEffect.Type1D, ColorBufferManager));
			runtimeContent.Register(new ColorizeEffectFactory<Vector2D>(ColorizeEffect.Type2D, ColorBufferManager));
			runtimeContent.Register(new ColorizeEffectFactory<Vector3D>(ColorizeEffect.Type3D, ColorBufferManager));

			runtimeContent.Register(new RgbwaChannelTransformEffectFactory<double>(RgbwaChannelEffect.Type1D, RgbwBufferManager, IntensityBufferManager));
			runtimeContent.Register(new RgbwaChannelTransformEffectFactory<Vector2D>(RgbwaChannelEffect.Type2D, RgbwBufferManager, IntensityBufferManager));
			runtimeContent.Register(new RgbwaChannelTransformEffectFactory<Vector3D>(RgbwaChannelEffect.Type3D, RgbwBufferManager, IntensityBufferManager));

			runtimeContent.Register(new DecolorizeRgbwEffectFactory<double>(DecolorizeRgbwEffect.Type1D, IntensityBufferManager));
			runtimeContent.Register(new DecolorizeRgbwEffectFactory<Vector2D>(DecolorizeRgbwEffect.Type2D, IntensityBufferManager));
			runtimeContent.Register(new DecolorizeRgbwEffectFactory<Vector3D>(DecolorizeRgbwEffect.Type3D, IntensityBufferManager));

			runtimeContent.Register(new RgbwToColorEffectFactory<double>(RgbwToColorEffect.Type1D, ColorBufferManager));
			runtimeContent.Register(new RgbwToColorEffectFactory<Vector2D>(RgbwToColorEffect.Type2D, ColorBufferManager));
			runtimeContent.Register(new RgbwToColorEffectFactory<Vector3D>(RgbwToColorEffect.Type3D, ColorBufferManager));

			runtimeContent.Register(new DecolorizeEffectFactory<double>(DecolorizeEffect.Type1D, IntensityBufferManager));
			runtimeContent.Register(new DecolorizeEffectFactory<Vector2D>(DecolorizeEffect.Type2D, IntensityBufferManager));
			runtimeContent.Register(new DecolorizeEffectFactory<Vector3D>(DecolorizeEffect.Type3D, IntensityBufferManager));

			runtimeContent.Register(new ColorToRgbwEffectFactory<double>(ColorToRgbwEffect.Type1D, RgbwBufferManager));
			runtimeContent.Register(new ColorToRgbwEffectFactory<Vector2D>(ColorToRgbwEffect.Type2D, RgbwBufferManager));
			runtimeContent.Register(new ColorToRgbwEffectFactory<Vector3D>(ColorToRgbwEffect.Type3D, RgbwBufferManager));


			runtimeContent.Register(new SolidIntensityEffectFactory<double>(SolidIntensityEffect.Type1D, IntensityBufferManager));
			runtimeContent.Register(new FadeIntensityEffectFactory<double>(FadeIntensityEffect.Type1D, IntensityBufferManager));
			runtimeContent.Register(new WhiteNoiseEffectFactory<double>(WhiteNoiseEffect.Type1D, IntensityBufferManager));
			runtimeContent.Register(new WipeEffectFactory(IntensityBufferManager));
			runtimeContent.Register(new TrigonometricIntensityEffectFactory(IntensityBufferManager));
			runtimeContent.Register(new IntensityGradientEffectFactory(IntensityBufferManager));
			runtimeContent.Register(new SolidIntensityEffectFactory<Vector2D>(SolidIntensityEffect.Type2D, IntensityBufferManager));
			runtimeContent.Register(new FadeIntensityEffectFactory<Vector2D>(FadeIntensityEffect.Type2D, IntensityBufferManager));
			runtimeContent.Register(new WhiteNoiseEffectFactory<Vector2D>(WhiteNoiseEffect.Type2D, IntensityBufferManager));
			runtimeContent.Register(new RunningTextEffectFactory(RunningTextEffect.Type, IntensityBufferManager));
			runtimeContent.Register(new SimplexNoiseEffectFactory(IntensityBufferManager));
			runtimeContent.Register(new VoronoiNoiseEffectFactory(IntensityBufferManager));
			runtimeContent.Register(new CircularEffectFactory<HdrIntensity>(CircularIntensityEffect.Type, IntensityBufferManager));
			runtimeContent.Register(new TangentialEffectFactory<HdrIntensity>(TangentialIntensityEffect.Type, IntensityBufferManager));
			runtimeContent.Register(new SpiralEffectFactory<HdrIntensity>(IntensitySpiralEffect.Type, IntensityBufferManager));
			runtimeContent.Register(new Span1DTo2DEffectFactory<HdrIntensity>(Span1DTo2DIntensityEffect.Type, IntensityBufferManager));
			runtimeContent.Register(new SceneEffect2DFactrory<HdrIntensity>(SceneEffectTypes.IntensityType, IntensityBufferManager));
			runtimeContent.Register(new ClippingEffectFactory<HdrIntensity>(ClippingIntensityEffect.Type, IntensityBufferManager));
			runtimeContent.Register(new FlipEffectFactory<HdrIntensity>(FlipIntensityEffect.Type, IntensityBufferManager));
			runtimeContent.Register(new RotateEffectFactory<HdrIntensity>(RotateIntensityEffect.Type, IntensityBufferManager));
			runtimeContent.Register(new TilingEffectFactory<HdrIntensity>(TilingIntensityEffect.Type, IntensityBufferManager));
			runtimeContent.Register(new RectangleEffectFactory<HdrIntensity>(RectangleIntensityEffect.Type, IntensityBufferManager));
			runtimeContent.Register(new PolygonEffectFactory<HdrIntensity>(PolygonIntensityEffect.Type, IntensityBufferManager));
			runtimeContent.Register(new SolidIntensityEffectFactory<Vector3D>(SolidIntensityEffect.Type3D, IntensityBufferManager));
			runtimeContent.Register(new FadeIntensityEffectFactory<Vector3D>(FadeIntensityEffect.Type3D, IntensityBufferManager));
			runtimeContent.Register(new WhiteNoiseEffectFactory<Vector3D>(WhiteNoiseEffect.Type3D, IntensityBufferManager));
			runtimeContent.Register(new Span2DTo3DEffectFactory<HdrIntensity>(Span2DTo3DIntensityEffect.Type, IntensityBufferManager));

			runtimeContent.Register(new SolidColorEffectFactory<double>(SolidColorEffect.Type1D, ColorBufferManager));
			runtimeContent.Register(new ColorGradientEffectFactory(ColorBufferManager));
			runtimeContent.Register(new SolidColorFadeEffectFactory<double>(SolidColorFadeEffect.Type1D, ColorBufferManager));
			runtimeContent.Register(new SolidColorEffectFactory<Vector2D>(SolidColorEffect.Type2D, ColorBufferManager));
			runtimeContent.Register(new SolidColorFadeEffectFactory<Vector2D>(SolidColorFadeEffect.Type2D, ColorBufferManager));
			// The particle factories are the only ones here that take the int and double buffer
			// managers besides the color manager.
			runtimeContent.Register(new ParticleEffectFactory(ColorBufferManager, IntBufferManager, DoubleBufferManager));
			runtimeContent.Register(new CircularEffectFactory<ProPhotoColor>(CircularColorEffect.Type, ColorBufferManager));
			runtimeContent.Register(new TangentialEffectFactory<ProPhotoColor>(TangentialColorEffect.Type, ColorBufferManager));
			runtimeContent.Register(new SpiralEffectFactory<ProPhotoColor>(ColorSpiralEffect.Type, ColorBufferManager));
			runtimeContent.Register(new SceneEffect2DFactrory<ProPhotoColor>(SceneEffectTypes.ColorType, ColorBufferManager));
			runtimeContent.Register(new Span1DTo2DEffectFactory<ProPhotoColor>(Span1DTo2DColorEffect.Type, ColorBufferManager));
			runtimeContent.Register(new ClippingEffectFactory<ProPhotoColor>(ClippingColorEffect.Type, ColorBufferManager));
			runtimeContent.Register(new FlipEffectFactory<ProPhotoColor>(FlipColorEffect.Type, ColorBufferManager));
			runtimeContent.Register(new RotateEffectFactory<ProPhotoColor>(RotateColorEffect.Type, ColorBufferManager));
			runtimeContent.Register(new TilingEffectFactory<ProPhotoColor>(TilingColorEffect.Type, ColorBufferManager));
			runtimeContent.Register(new MediaVideoEffectFactory(ColorBufferManager, MediaManager));
			runtimeContent.Register(new MediaImageEffectFactory(ColorBufferManager, MediaManager));
			runtimeContent.Register(new MediaLiveVideoStreamEffectFactory(ColorBufferManager, DevicesManager, VideoSourceInterfaceTypes));
			runtimeContent.Register(new RectangleEffectFactory<ProPhotoColor>(RectangleColorEffect.Type, ColorBufferManager));
			runtimeContent.Register(new PolygonEffectFactory<ProPhotoColor>(PolygonColorEffect.Type, ColorBufferManager));

			// Live particle effects are registered only when LiveParticleEffect.IsAvailable
			// returns true for the current path helper.
			if(LiveParticleEffect.IsAvailable(PathHelper))
			{
				runtimeContent.Register(new LiveParticleEffectFactory(ColorBufferManager, IntBufferManager, DoubleBufferManager));
			}

			runtimeContent.Register(new SolidColorEffectFactory<Vector3D>(SolidColorEffect.Type3D, ColorBufferManager));
			runtimeContent.Register(new SolidColorFadeEffectFactory<Vector3D>(SolidColorFadeEffect.Type3D, ColorBufferManager));
			runtimeContent.Register(new Span2DTo3DEffectFactory<ProPhotoColor>(Span2DTo3DColorEffect.Type, ColorBufferManager));

			runtimeContent.Register(new SolidRgbwEffectFactory<double>(SolidRgbwEffect.Type1D, RgbwBufferManager));
			runtimeContent.Register(new IntensityAsWEffectFactory<double>(IntensityAsWEffect.Type1D, RgbwBufferManager));
			// Combines color and intensity into RGBW, so it takes all three of those buffer
			// managers.
			runtimeContent.Register(new ColorAndIntensityAsRgbwEffectFactory<double>(ColorAndIntensityAsRgbwEffect.Type1D, RgbwBufferManager, IntensityBufferManager, ColorBufferManager));

			runtimeContent.Register(new SolidRgbwEffectFactory<Vector2D>(SolidRgbwEffect.Type2D, RgbwBufferManager));
			runtimeContent.Register(new IntensityAsWEffectFactory<Vector2D>(IntensityAsWEffect.Type2D, RgbwBufferManager));
			runtimeContent.Register(new Span1DTo2DEffectFactory<RgbwColor>(Span1DTo2DRgbwEffect.Type, RgbwBufferManager));
			runtimeContent.Register(new ColorAndIntensityAsRgbwEffectFactory<Vector2D>(ColorAndIntensityAsRgbwEffect.Type2D, RgbwBufferManager, IntensityBufferManager, ColorBufferManager));
			runtimeContent.Register(new SceneEffect2DFactrory<RgbwColor>(SceneEffectTypes.RgbwType, RgbwBufferManager));

			runtimeContent.Register(new SolidRgbwEffectFactory<Vector3D>(SolidRgbwEffect.Type3D, RgbwBufferManager));
			runtimeContent.Register(new IntensityAsWEffectFactory<Vector3D>(IntensityAsWEffect.Type3D, RgbwBufferManager));
			runtimeContent.Register(new Span2DTo3DEffectFactory<RgbwColor>(Span2DTo3DRgbwEffect.Type, RgbwBufferManager));
			runtimeContent.Register(new ColorAndIntensityAsRgbwEffectFactory<Vector3D>(ColorAndIntensityAsRgbwEffect.Type3D, RgbwBufferManager, IntensityBufferManager, ColorBufferManager));

			// The post-render factories take no buffer manager.
			runtimeContent.Register(new PostRenderColorEffectFactory());
			runtimeContent.Register(new PostRenderIntensityEffectFactory());
			runtimeContent.Register(new PostRenderRgbwEffectFactory());

			this.m_defaultLog.Info("Effect factories registered");
		}

		/// <summary>
		/// Registers the static blend method factories: 13 for intensity, 17 for color and 15 for
		/// RGBW. The RGBW set includes color-only and white-only methods.
		/// </summary>
		private void RegisterBlendMethodFactories(RuntimeContent runtimeContent)
		{
			runtimeContent.Register(NormalIntensityBlendMethodImpl.Factory);
			runtimeContent.Register(MultiplyIntensityBlendMethodImpl.Factory);
			runtimeContent.Register(DivideIntensityBlendMethodImpl.Factory);
			runtimeContent.Register(ScreenIntensityBlendMethodImpl.Factory);
			runtimeContent.Register(OverlayIntensityBlendMethodImpl.Factory);
			runtimeContent.Register(DarkenIntensityBlendMethodImpl.Factory);
			runtimeContent.Register(LightenIntensityBlendMethodImpl.Factory);
			runtimeContent.Register(IntensityDodgeIntensityBlendMethodImpl.Factory);
			runtimeContent.Register(IntensityBurnIntensityBlendMethodImpl.Factory);
			runtimeContent.Register(HardLightIntensityBlendMethodImpl.Factory);
			runtimeContent.Register(SoftLightIntensityBlendMethodImpl.Factory);
			runtimeContent.Register(DifferenceIntensityBlendMethodImpl.Factory);
			runtimeContent.Register(ExclusionIntensityBlendMethodImpl.Factory);

			runtimeContent.Register(NormalColorBlendMethodImpl.Factory);
			runtimeContent.Register(MultiplyColorBlendMethodImpl.Factory);
			runtimeContent.Register(DivideColorBlendMethodImpl.Factory);
			runtimeContent.Register(ScreenColorBlendMethodImpl.Factory);
			runtimeContent.Register(OverlayColorBlendMethodImpl.Factory);
			runtimeContent.Register(DarkenColorBlendMethodImpl.Factory);
			runtimeContent.Register(LightenColorBlendMethodImpl.Factory);
			runtimeContent.Register(ColorDodgeColorBlendMethodImpl.Factory);
			runtimeContent.Register(ColorBurnColorBlendMethodImpl.Factory);
			runtimeContent.Register(HardLightColorBlendMethodImpl.Factory);
			runtimeContent.Register(SoftLightColorBlendMethodImpl.Factory);
			runtimeContent.Register(DifferenceColorBlendMethodImpl.Factory);
			runtimeContent.Register(ExclusionColorBlendMethodImpl.Factory);
			runtimeContent.Register(HueColorBlendMethodImpl.Factory);
			runtimeContent.Register(SaturationColorBlendMethodImpl.Factory);
			runtimeContent.Register(ColorColorBlendMethodImpl.Factory);
			runtimeContent.Register(LuminosityColorBlendMethodImpl.Factory);

			runtimeContent.Register(NormalRgbwBlendMethodImpl.Factory);
			runtimeContent.Register(MultiplyRgbwBlendMethodImpl.Factory);
			runtimeContent.Register(DivideRgbwBlendMethodImpl.Factory);
			runtimeContent.Register(ScreenRgbwBlendMethodImpl.Factory);
			runtimeContent.Register(OverlayRgbwBlendMethodImpl.Factory);
			runtimeContent.Register(DarkenRgbwBlendMethodImpl.Factory);
			runtimeContent.Register(LightenRgbwBlendMethodImpl.Factory);
			runtimeContent.Register(RgbwDodgeRgbwBlendMethodImpl.Factory);
			runtimeContent.Register(RgbwBurnBlendMethodImpl.Factory);
			runtimeContent.Register(HardLightRgbwBlendMethodImpl.Factory);
			runtimeContent.Register(SoftLightRgbwBlendMethodImpl.Factory);
			runtimeContent.Register(DifferenceRgbwBlendMethodImpl.Factory);
			runtimeContent.Register(ExclusionRgbwBlendMethodImpl.Factory);
			runtimeContent.Register(ColorOnlyBlendMethodImpl.Factory);
			runtimeContent.Register(WhiteOnlyBlendMethodImpl.Factory);

			this.m_defaultLog.Info("Blend method factories registered");
		}

		/// <summary>
		/// Registers the property animation factory, step animations for bool, int, long, float,
		/// double, angle and vector, and singleton linear animations for int, long, float, double,
		/// angle and vector.
		/// </summary>
		private void RegisterAnimationFactories(RuntimeContent runtimeContent)
		{
			runtimeContent.Register(new PropertyAnimationFactory());
			runtimeContent.Register(new GenericStepAnimationFactory<bool>(KeyFrameAnimationTypes.BoolStepAnimation));
			runtimeContent.Register(new GenericStepAnimationFactory<int>(KeyFrameAnimationTypes.IntStepAnimation));
			runtimeContent.Register(new GenericStepAnimationFactory<long>(KeyFrameAnimationTypes.LongStepAnimation));
			runtimeContent.Register(new GenericStepAnimationFactory<float>(KeyFrameAnimationTypes.FloatStepAnimation));
			runtimeContent.Register(new GenericStepAnimationFactory<double>(KeyFrameAnimationTypes.DoubleStepAnimation));
			// Angle steps reuse the double step factory under a separate type key.
			runtimeContent.Register(new GenericStepAnimationFactory<double>(KeyFrameAnimationTypes.AngleStepAnimation));
			runtimeContent.Register(new VectorStepAnimationFactory(KeyFrameAnimationTypes.VectorStepAnimation));
			runtimeContent.Register(LinearIntegerAnimationFactory.Instance);
			runtimeContent.Register(LinearLongAnimationFactory.Instance);
			runtimeContent.Register(LinearFloatAnimationFactory.Instance);
			runtimeContent.Register(LinearDoubleAnimationFactory.Instance);
			runtimeContent.Register(LinearAngleAnimationFactory.Instance);
			runtimeContent.Register(LinearVectorAnimationFactory.Instance);

			this.m_defaultLog.Info("Animation factories registered");
		}

		/// <summary>
		/// Wires scripting and workflows. It creates the script manager, builds RDM, UDP and
		/// workflow helpers, and then registers design-time block factories on the design-time
		/// workflow model and runtime block factories on the runtime workflow model.
		/// WorkflowScheduler.Initialize runs only after every factory is registered.
		/// </summary>
		private void InitializeSequenceableObjects(RuntimeContent runtimeContent)
		{
			var locator = IoC.Get<IScriptServiceLocator>();
			// The script manager works over the script model, the runtime and design-time content,
			// and the command-line options.
			ScriptManager = new ScriptManager(m_modelLifetimeManager.ScriptModel, ((EngineCore)Engine).RuntimeContent, m_modelLifetimeManager.DesignTimeContent, CommandLineOptions);
			// This registration is what HandleRuntimeControl later polls. The manager is also
			// registered as a show file observer.
			RegisterRuntimeControlListener(ScriptManager);
			ShowFileManager.RegisterModelObserver(ScriptManager);

			// Paired with VariableSlotId.Cleanup in Cleanup.
			Workflow.Blocks.Rdm.Model.VariableSlotId.Initialize(m_modelLifetimeManager.DesignTimeContent, runtimeContent);

			RdmObserverBlockUpdaterManager = new RdmObserverBlockUpdaterManager(m_modelLifetimeManager.SystemModel, RdmModelManager);
			// Disposed in Cleanup after the runtime workflow model.
			WorkflowRuntimeUpdater = new EngineRuntimeAdapter(m_modelLifetimeManager.DesignTimeWorkflowModel, RuntimeWorkflowModel, true); // Last is debug indication
			UdpClientManager = new UdpClientManager();
			// The UDP client manager and socket pool are handed to the UDP DMX and UDP send and
			// receive runtime block factories below. Cleanup disposes both.
			UdpSocketPool = new A.UdpSocketPool();

			// Activated here and shared by many device block factories below. It is not registered
			// with the show file manager.
			var workflowModelObserver = new WorkflowModelReferenceObserver(m_modelLifetimeManager.SystemModel, ShowFileManager);
			workflowModelObserver.Activate();

			// Show loading observer that ties the design-time workflow model to the scheduler,
			// registered with the show file manager.
			var showTrigger = new A.ShowLoadingModelObserver(m_modelLifetimeManager.DesignTimeWorkflowModel, WorkflowScheduler);
			ShowFileManager.RegisterModelObserver(showTrigger);

			// Template target updaters are registered for each step from version 9 to 13, in
			// order.
			WorkflowTemplateImporter.RegisterWorkflowTemplateUpdater(new WorkflowTemplateTargetUpdater9To10());
			WorkflowTemplateImporter.RegisterWorkflowTemplateUpdater(new WorkflowTemplateTargetUpdater10To11());
			WorkflowTemplateImporter.RegisterWorkflowTemplateUpdater(new WorkflowTemplateTargetUpdater11To12());
			WorkflowTemplateImporter.RegisterWorkflowTemplateUpdater(new WorkflowTemplateTargetUpdater12To13());

			((SympholightCore.Workflow.Model.DesignTimeWorkflowModel)m_modelLifetimeManager.DesignTimeWorkflowModel).Scheduler = WorkflowScheduler;
			// The scheduler was assigned above through a cast to the concrete
			// DesignTimeWorkflowModel, which throws if another implementation is injected.
			// Design-time block factories follow: singletons come through Instance or Default, and
			// the others are built with the services they need.
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.JumpDestinationDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.NotificationDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.SubroutineCallFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.SidebarDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.LabelDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Commons.Model.ShowStopDesignTimeBlockFactory(DateTimeProvider));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Commons.Model.ShowStartDesignTimeBlockFactory(DateTimeProvider));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.DownwardLinkDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.SoundDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.ResetDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.UpwardLinkDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(SympholightWebApi.Integration.Workflow.Model.WebserviceResponseDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(SympholightCore.Workflow.Model.CommunicationDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.EnvironmentVariableDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.ShellExecutionDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.ErrorHandlerDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Misc.Model.TemplateBlockFactory.Default);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Misc.Model.SetEventBlockFactory.Default);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Misc.Model.GetDataBlockFactory.Default);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(SharedBlocks.Misc.Model.DataTypeAnyBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.HttpClientDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.AdministrationQueryDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.AdministrationUpdateDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.DownwardSplitDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.DownwardMergeDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(SympholightCore.Workflow.Blocks.Misc.Model.MqttSenderDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(SympholightCore.Workflow.Blocks.Misc.Model.MqttReceiverDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.UpwardSplitDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.UpwardMergeDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Serial.Model.SerialSenderDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.IndexerDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(A.ConstantDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(A.ToggleBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(A.DataDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(A.DynamicEventBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(A.ValueSelectorDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(A.UdpSenderBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(A.UdpReceiverBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Dali.Model.DaliCommandSenderDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Dali.Model.DaliCommandReceiverDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.EnOcean.Model.EnOceanCommandReceiverDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.SubroutineDefinitionFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.ArrayAccessDesignTimeBlockFactory.Instance);
			// The RDM sender and receiver block factories use the template library loaded in
			// Initialize and the RDM manager.
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new A.RdmSenderBlockFactory(m_rdmCommandTemplateLibraryManager));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new A.RdmReceiverBlockFactory(SympholightRdmManager, workflowModelObserver, SynchronizationTarget));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.VariableContainerDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new A.TimeTriggerDesignTimeBlockFactory(DateTimeProvider));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.FactoryImpl.TimeConditionBlockFactory(DateTimeProvider));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Misc.Model.AstronomicTriggerBlockFactory(m_configuration));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Misc.Model.AstronomicConditionBlockFactory(m_configuration));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Device.Triggers.ShowStateTriggerBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Misc.LogicGateBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Junction.JunctionDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Text.TextChannelsBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Math.Model.CustomMathBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Misc.Model.TimeFadeBlockFactory());
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Misc.Model.MultiDelayBlockModelFactory.Default);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(A.TimeDelayDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Misc.Model.GlintRandomPulseGenWorkflowBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(A.AverageCalculatorBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(A.ConverterBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Misc.Model.SwitchCaseBlockFactory.SwitchCase);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.ContentSourcePreprocessorDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.ItemPreprocessorDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.ContentConverterDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Model.RandomNumberDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.EnOcean.Model.EnOceanCommandSenderDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.EnOcean.Model.EnOceanDimmerTableDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(A.SendMailDesignTimeBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Commons.Model.SimpleMailDesignTimeBlockFactory(m_configuration));
			// Device block factories list the device types they accept. For example, the serial
			// receiver accepts SymplSerial nodes and local serial ports.
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Serial.Model.SerialReceiverDesignTimeBlockFactory(DevicesManager, workflowModelObserver, new ISystemDeviceType[] { SymplNodeTypes.SymplSerial, LocalSerialPortType.LocalSerialPort }, m_modelLifetimeManager.DesignTimeWorkflowModel, SynchronizationTarget));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Modbus.Model.ModbusDeviceDesignTimeBlockFactory(m_modelLifetimeManager.DesignTimeWorkflowModel, SympholightModbusManager));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Commons.Model.ContentTriggerDesignTimeBlockFactory(m_modelLifetimeManager.DesignTimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(A.ContentObjectMethodBlockFactory.Instance);
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Devices.Model.DmxDeviceDesignTimeBlockFactory(DevicesManager, workflowModelObserver, new ISystemDeviceType[] { SymplNodeTypes.SymplDmx, SymplNodeTypes.SymplEpix }, m_modelLifetimeManager.DesignTimeWorkflowModel, SynchronizationTarget));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Devices.Model.DigitalInputDeviceDesignTimeBlockFactory(DevicesManager, workflowModelObserver, new ISystemDeviceType[] { SymplNodeTypes.SymplInput }, m_modelLifetimeManager.DesignTimeWorkflowModel, SynchronizationTarget));
			// The ENet factory accepts both TIUSB interface types and three legacy ENet controller
			// types.
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Devices.Model.ENetDeviceDesignTimeBlockFactory(DevicesManager, workflowModelObserver, new ISystemDeviceType[] { TiUsbInterfaceTypes.Lce2, TiUsbInterfaceTypes.Lce3, LegacyENetControllerTypes.ButlerXt, LegacyENetControllerTypes.ButlerXt2, LegacyENetControllerTypes.Eth2Dali }, m_modelLifetimeManager.DesignTimeWorkflowModel, SynchronizationTarget));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Devices.Model.TiUsbDeviceDesignTimeBlockFactory(DevicesManager, workflowModelObserver, new ISystemDeviceType[] { TiUsbInterfaceTypes.Lce2, TiUsbInterfaceTypes.Lce3 }, m_modelLifetimeManager.DesignTimeWorkflowModel, SynchronizationTarget));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Devices.Model.GlasstouchT6DesignTimeBlockFactory(DevicesManager, workflowModelObserver, new ISystemDeviceType[] { EBusEndpointTypes.TorverexGlasstouchT6 }, m_modelLifetimeManager.DesignTimeWorkflowModel, SynchronizationTarget));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Endpoints.GlassTouch.GlassTouchT6RDesignTimeBlockFactory(DevicesManager, workflowModelObserver, new ISystemDeviceType[] { EBusEndpointTypes.TorverexGlasstouchT6R }, m_modelLifetimeManager.DesignTimeWorkflowModel, SynchronizationTarget));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Internal.InfraredInterfaceBlocksToolboxItem(DevicesManager, workflowModelObserver, new ISystemDeviceType[] { EBusEndpointTypes.TorverexGlasstouchT6, EBusEndpointTypes.TorverexGlasstouchT6R, EBusEndpointTypes.TorverexGlasstouchT12 }, m_modelLifetimeManager.DesignTimeWorkflowModel, SynchronizationTarget));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Devices.Model.GlasstouchT12DesignTimeBlockFactory(DevicesManager, workflowModelObserver, new ISystemDeviceType[] { EBusEndpointTypes.TorverexGlasstouchT12 }, m_modelLifetimeManager.DesignTimeWorkflowModel, SynchronizationTarget));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Devices.Model.EBusDeviceDesignTimeBlockFactory(DevicesManager, workflowModelObserver, new ISystemDeviceType[] { EBusEndpointTypes.TorverexGlasstouchT6, EBusEndpointTypes.TorverexGlasstouchT6R, EBusEndpointTypes.TorverexGlasstouchT12 }, m_modelLifetimeManager.DesignTimeWorkflowModel, SynchronizationTarget));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Devices.Model.RelayDeviceDesignTimeBlockFactory(DevicesManager, workflowModelObserver, new ISystemDeviceType[] { SymplNodeTypes.SymplRelay, LegacyENetControllerTypes.Eth2Dali, TiUsbInterfaceTypes.Lce2, TiUsbInterfaceTypes.Lce3 }, m_modelLifetimeManager.DesignTimeWorkflowModel, SynchronizationTarget));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Devices.Model.AnalogIoDeviceDesignTimeBlockFactory(DevicesManager, workflowModelObserver, m_modelLifetimeManager.DesignTimeWorkflowModel, SynchronizationTarget));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new A.SequenceBlockFactory(m_modelLifetimeManager.DesignTimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new A.SequenceControlBlockFactory(m_modelLifetimeManager.DesignTimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new A.SequenceStatusBlockFactory(m_modelLifetimeManager.DesignTimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Dali.Model.DaliPushButtonDesignTimeBlockFactory(DevicesManager, workflowModelObserver, new ISystemDeviceType[] { DaliOsmInputTypes.DaliButton, DaliStdInputTypes.DaliStdInputPushButton }, m_modelLifetimeManager.DesignTimeWorkflowModel, SynchronizationTarget));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Dali.Model.DaliOccupancySensorDesignTimeBlockFactory(DevicesManager, workflowModelObserver, new ISystemDeviceType[] { DaliOsmInputTypes.DaliPir, DaliStdInputTypes.DaliStdInputOccupancySensor }, m_modelLifetimeManager.DesignTimeWorkflowModel, SynchronizationTarget));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new A.DaliLightSensorDesignTimeBlockFactory(DevicesManager, workflowModelObserver, new ISystemDeviceType[] { DaliOsmInputTypes.DaliLightSensor, DaliStdInputTypes.DaliStdInputLightSensor }, m_modelLifetimeManager.DesignTimeWorkflowModel, SynchronizationTarget));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Dali.Model.DaliGenericInputDesignTimeBlockFactory(DevicesManager, workflowModelObserver, new ISystemDeviceType[] { DaliStdInputTypes.DaliStdInputGeneric }, m_modelLifetimeManager.DesignTimeWorkflowModel, SynchronizationTarget));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Dali.Model.DaliAbsoluteInputDesignTimeBlockFactory(DevicesManager, workflowModelObserver, new ISystemDeviceType[] { DaliStdInputTypes.DaliStdInputAbsolute }, m_modelLifetimeManager.DesignTimeWorkflowModel, SynchronizationTarget));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new A.DaliGroupBlockFactory(m_modelLifetimeManager.LayoutModel, m_modelLifetimeManager.SystemModel, SympholightDaliManager, m_modelLifetimeManager.DesignTimeWorkflowModel, workflowModelObserver));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Dali.Model.DaliObserverDesignTimeBlockFactory(m_modelLifetimeManager.LayoutModel, m_modelLifetimeManager.SystemModel, SympholightDaliManager));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Dali.Model.DaliLineInputDesignTimeBlockFactory(m_modelLifetimeManager.DesignTimeWorkflowModel, SympholightDaliManager));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new A.DaliLineInputGenericDesignTimeBlockFactory(m_modelLifetimeManager.DesignTimeWorkflowModel, SympholightDaliManager));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new SympholightCore.Workflow.Blocks.Dali.Model.DaliLineInputOccupancyDesignTimeBlockFactory(m_modelLifetimeManager.DesignTimeWorkflowModel, SympholightDaliManager));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new SympholightCore.Workflow.Blocks.Dali.Model.DaliLineInputPushButtonDesignTimeBlockFactory(m_modelLifetimeManager.DesignTimeWorkflowModel, SympholightDaliManager));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Content.Model.EffectPropertyDesignTimeBlockFactory(m_modelLifetimeManager.DesignTimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Content.Model.EffectParameterDesignTimeBlockFactory(m_modelLifetimeManager.DesignTimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Content.Model.SceneDesignTimeBlockFactory(m_modelLifetimeManager.DesignTimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Content.Model.ShowControlDesignTimeBlockFactory(m_modelLifetimeManager.DesignTimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Content.Model.MediaDesignTimeBlockFactory(m_modelLifetimeManager.DesignTimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Content.Model.CueDesignTimeBlockFactory(m_modelLifetimeManager.DesignTimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Content.Model.MasterIntensityDesignTimeBlockFactory(m_modelLifetimeManager.DesignTimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new A.SequenceTriggerPointBlockFactory(m_modelLifetimeManager.DesignTimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new A.MutexGroupBlockFactory(m_modelLifetimeManager.DesignTimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new A.ActionPadIFrameBlockFactory(m_modelLifetimeManager.DesignTimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new A.ActionPadColorPickerWheelBlockFactory(m_modelLifetimeManager.DesignTimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new A.ActionPadSliderBlockFactory(m_modelLifetimeManager.DesignTimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new A.ActionPadToggleButtonBlockFactory(m_modelLifetimeManager.DesignTimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new A.ActionPadLabelBlockFactory(m_modelLifetimeManager.DesignTimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new A.ActionPadImageBlockFactory(m_modelLifetimeManager.DesignTimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new A.ActionPadContentBlockFactory(m_modelLifetimeManager.DesignTimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Commons.Model.LogTracepointDesignTimeBlockFactory(m_modelLifetimeManager.DesignTimeWorkflowModel, m_modelLifetimeManager.ScriptModel));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new A.ScriptDesignTimeBlockFactory(m_modelLifetimeManager.DesignTimeWorkflowModel, m_modelLifetimeManager.ScriptModel));
			// The RDM observer block factory uses the updater manager created at the start of this
			// method.
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Rdm.Model.RdmObserverDesignTimeBlockFactory(RdmObserverBlockUpdaterManager, SympholightRdmManager, m_modelLifetimeManager.LayoutModel, SynchronizationTarget));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.RdmControl.Model.RdmMeasurementCommandDesignTimeBlockFactory(SympholightRdmManager, workflowModelObserver, SynchronizationTarget));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Dali.Model.DaliTriggerSenderDesignTimeBlockFactory(m_modelLifetimeManager.LayoutModel, SympholightDaliManager, workflowModelObserver));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.SymplTrace.Model.SymplTraceControllerBlockFactory(DevicesManager, workflowModelObserver, new ISystemDeviceType[] { SymplTraceDeviceTypes.SymplTraceController }, m_modelLifetimeManager.DesignTimeWorkflowModel, SynchronizationTarget));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.SymplTrace.Model.SymplTraceSensorBlockFactory(DevicesManager, workflowModelObserver, new ISystemDeviceType[] { SymplTraceDeviceTypes.SymplTraceSensor }, m_modelLifetimeManager.DesignTimeWorkflowModel, SynchronizationTarget));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.SymplTrace.Model.SymplTraceSenderDesignTimeBlockFactory(workflowModelObserver, SymplTraceInterfaceRepository, SynchronizationTarget));
			m_modelLifetimeManager.DesignTimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Misc.Model.ContentGeneratorDesignTimeBlockFactory());

			// Runtime block factories follow. Several take the same managers as their design-time
			// counterparts, and all must be in place before WorkflowScheduler.Initialize at the
			// end.
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Rdm.Observer.RdmObserverBlockFactory(RdmObserverBlockUpdaterManager, m_modelLifetimeManager.LayoutModel, SympholightRdmManager));
			// The RDM sender runtime factory uses the injected command builder and RDM service.
			RuntimeWorkflowModel.RegisterBlockFactory(new RdmSenderRuntimeBlockFactory(m_rdmCommandBuilder, m_rdm));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Rdm.PersistentCommand.RdmPersistentCommandBlockFactory(m_rdmCommandTemplateLibraryManager));
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Engine.JumpDestinationRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Engine.LogNotificationRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Engine.SubroutineRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Engine.TriggerNotificationRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Commons.Engine.TimeSpanDetectorRuntimeBlockFactory(DateTimeProvider));
			RuntimeWorkflowModel.RegisterBlockFactory(new A.RuntimeTimeTriggerBlockFactory(DateTimeProvider));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Misc.Engine.TimeConditionRuntimeBlockFactory(DateTimeProvider));
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Misc.Engine.TwilightTriggerBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Misc.Engine.AstronomicTriggerBlockFactory(DateTimeProvider));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Misc.Engine.AstronomicConditionBlockFactory(DateTimeProvider));
			RuntimeWorkflowModel.RegisterBlockFactory(A.AndGateRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(A.RuntimeFlipFlopBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(A.ValueChangedBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(A.GatewayBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(A.GlobalPropertyBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Data.Logic.NotRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Math.Runtime.CustomMathBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Math.Runtime.DivideBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Math.Runtime.ModuloBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Math.Runtime.PowerBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Math.Runtime.GetAbsoluteBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Math.MultiplyRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.SumSubtractElements.SumSubtractElementsFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Concatenation.ConcatenateRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(SympholightCore.Control.PIDMusterFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Engine.UnknownBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Engine.LabelRuntimeBlockFactory.Instance);
			// Hands this core manager itself to the block factory.
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Commons.Engine.CoreAccessRuntimeBlockFactory(this));
			// Casts DevicesManager, Engine and ShowFileManager to their concrete classes; other
			// implementations would make these casts throw InvalidCastException.
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Misc.RuntimeSystemInfoBlockFactory(m_configuration, m_hardwareBase, (Torverex.Devices.DeviceManagement.DevicesManager)DevicesManager, (EngineCore)Engine, PlatformFeatures, (ShowManagement.Persistence.ShowFileManager)ShowFileManager, ((EngineCore)Engine).RuntimeContent));
			// Device runtime factories take the devices manager, the design-time workflow model
			// and the functional interface provider. Some also take an interface repository that
			// Cleanup later disposes.
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Devices.Engine.ExtinguishableDeviceRuntimeBlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, FunctionalInterfaceProvider, CacheManager));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Devices.Engine.RelayDeviceRuntimeBlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, FunctionalInterfaceProvider, RelayInterfaceRepository));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Devices.Engine.DmxDeviceRuntimeBlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, FunctionalInterfaceProvider, DmxInterfaceRepository));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Devices.Engine.AnalogIoDeviceRuntimeBlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, FunctionalInterfaceProvider, AnalogIoInterfaceRepository));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Devices.Engine.DigitalInputRuntimeBlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, FunctionalInterfaceProvider, DigitalInputInterfaceRepository));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Devices.Engine.ENetDeviceRuntimeBlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, FunctionalInterfaceProvider));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Devices.Engine.EBusDeviceRuntimeBlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, FunctionalInterfaceProvider));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Devices.Engine.EnvironmentalSensorDeviceRuntimeBlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, FunctionalInterfaceProvider));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Devices.Engine.TiUsbDeviceRuntimeBlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, FunctionalInterfaceProvider));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Devices.Engine.GlasstouchDeviceRuntimeBlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, FunctionalInterfaceProvider));
			RuntimeWorkflowModel.RegisterBlockFactory(new A.GlassTouchT6BlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, FunctionalInterfaceProvider));
			RuntimeWorkflowModel.RegisterBlockFactory(new A.GlassTouchT6RBlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, FunctionalInterfaceProvider));
			RuntimeWorkflowModel.RegisterBlockFactory(new A.GlassTouchT12BlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, FunctionalInterfaceProvider));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Endpoints.Engine.GlassTouchInfraredRuntimeBlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, FunctionalInterfaceProvider));
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Engine.ContentSourcePreprocessorRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Commons.Engine.ContentTriggerRuntimeBlockFactory(runtimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Engine.ItemPreprocessorRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Engine.ContentConverterRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Render.SequenceControl.SequenceControlRuntimeBlockFactory(runtimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Outputs.SequenceRendererFactory(runtimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Basic.ImageBlockFactory(runtimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Basic.RectBlockFactory(runtimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.RectVisibilityControlBlockFactory(runtimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			RuntimeWorkflowModel.RegisterBlockFactory(new ContentEditing.Workflow.Engine.Blocks.ActionPad.Controls.ApLabel.WfbApLabelConfigurationFactory(runtimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel, ShowFileManager, Engine));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflows.Blocks.ImageAP.ImageAPBlockDescriptorBase(runtimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel, MediaManager));
			RuntimeWorkflowModel.RegisterBlockFactory(new A.ActionPadContentRuntimeBlockFactory(runtimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			// Static setup of the content object data type source with the design-time and runtime
			// content, done before the input and output block factories that follow.
			Content.Workflow.ContentObjectDataTypeDynamicInstanceSource.Init(m_modelLifetimeManager.DesignTimeContent, runtimeContent);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Special.InputBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.ContentObject.OutputBlockRuntimeBlockFactory(runtimeContent));
			RuntimeWorkflowModel.RegisterBlockFactory(A.CallContentMethodBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Sequence.SequenceControl.SequenceControlRuntimeBlockFactory(runtimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Sequencer.Engine.SequenceStatusRuntimeBlockFactory(runtimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Serial.Engine.SerialReceiverRuntimeBlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, FunctionalInterfaceProvider, SerialInterfaceRepository));
			// The load-show and error handler factories get the show file manager and the engine
			// cast to EngineCore.
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Commons.Engine.LoadShowFileRuntimeBlockFactory(ShowFileManager, (EngineCore)Engine));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Commons.Engine.DateRuntimeBlockFactory(DateTimeProvider));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Commons.Engine.TimeRuntimeBlockFactory(DateTimeProvider));
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Engine.VariableContainerRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Engine.LoadShowActionRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.SendMail.SendMailRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Engine.HttpGetRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Engine.HttpPostRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.DaliGroup.Model.DaliLightSensorDaliGroupRuntimeBlockFactory(m_modelLifetimeManager.SystemModel, DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, SympholightDaliManager));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Dali.DaliAbsoluteInputBlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, SympholightDaliManager));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Dali.Engine.DaliLineInputGenericRuntimeBlockFactory(m_modelLifetimeManager.DesignTimeWorkflowModel, SympholightDaliManager));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Dali.Engine.DaliLineInputOccupancyRuntimeBlockFactory(m_modelLifetimeManager.DesignTimeWorkflowModel, SympholightDaliManager));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Dali.Engine.DaliLineInputPushButtonRuntimeBlockFactory(m_modelLifetimeManager.DesignTimeWorkflowModel, SympholightDaliManager));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Dali.Engine.DaliInputDeviceEventReceiverRuntimeBlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, SympholightDaliManager));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Dali.Engine.DaliInputDeviceRuntimeBlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, SympholightDaliManager));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Dali.Engine.DaliLineInputRuntimeBlockFactory(m_modelLifetimeManager.SystemModel, DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, SympholightDaliManager));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Dali.Engine.DaliTriggerSenderRuntimeBlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, SympholightDaliManager));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Dali.DaliPushButtonBlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, SympholightDaliManager));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Dali.DaliGenericInputBlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, SympholightDaliManager));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Dali.DaliInputOccupancySensorFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, SympholightDaliManager));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Modbus.Engine.ModbusDeviceRuntimeBlockFactory(m_modelLifetimeManager.DesignTimeWorkflowModel, SympholightModbusManager));
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.EnOcean.Engine.EnOceanCommandReceiverRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.EnOcean.Engine.EnOceanCommandSenderRuntimeBlockFactory.Instance);
			// Both UDP runtime factories share the one socket pool created above.
			RuntimeWorkflowModel.RegisterBlockFactory(new A.RuntimeUdpSendBlockFactory(UdpSocketPool));
			RuntimeWorkflowModel.RegisterBlockFactory(new A.RuntimeUdpReceiveBlockFactory(UdpSocketPool));
            RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Misc.Engine.MqttSenderRuntimeBlockFactory());
            RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Misc.Engine.MqttReceiverRuntimeBlockFactory());
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Serial.Engine.SerialSenderRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Commons.Engine.ContentQueryRuntimeBlockFactory(runtimeContent));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Commons.Engine.ContentUpdateRuntimeBlockFactory(runtimeContent));
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Misc.Engine.MergeWithConditionBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Misc.Engine.TypeConverterBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Misc.Engine.SwitchBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Misc.Engine.ValueFromSwitchBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Junction.JunctionRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Data.Source.DuplicatorRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Misc.Runtime.PulseGeneratorBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Misc.Runtime.GlintRandomPulseGenRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(A.MovingAverageRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Data.Flow.LoggerRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.WaitUntil.WaitUntilRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(new SympholightCore.Model.ScriptBlockFactory(m_modelLifetimeManager.DesignTimeWorkflowModel, m_modelLifetimeManager.ScriptModel));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Content.Engine.EffectPropertyRuntimeBlockFactory(runtimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Content.Engine.EffectParameterRuntimeBlockFactory(runtimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Content.Engine.SceneRuntimeBlockFactory(runtimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Content.Engine.ShowControlRuntimeBlockFactory(runtimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel, ShowFileManager, (EngineCore)Engine));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Content.Engine.MediaRuntimeBlockFactory(runtimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel, MediaManager));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Content.Engine.CueRuntimeBlockFactory(runtimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Content.Engine.MasterIntensityRuntimeBlockFactory(runtimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Content.Engine.TriggerPointRuntimeBlockFactory(runtimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Flow.Sequence.MutexRuntimeBlockFactory(runtimeContent, m_modelLifetimeManager.DesignTimeWorkflowModel));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Commons.Engine.LogTracepointRuntimeBlockFactory(m_modelLifetimeManager.DesignTimeWorkflowModel, m_modelLifetimeManager.ScriptModel));
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Engine.ArrayAccessRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Commons.Engine.ErrorHandlerRuntimeBlockFactory(ShowFileManager, (EngineCore)Engine));
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Engine.CommunicationRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Engine.AdministrationQueryRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Http.Engine.WebserviceResponseRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Engine.IndexerRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(SympholightCore.Workflow.Blocks.Misc.Engine.TemplateRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(A.TemplateInputRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(A.TemplateOutputRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Engine.ConstantRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Rdm.Engine.RdmReceiverRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Dali.Engine.DaliControlGearBroadcastRuntimeBlockFactory(SympholightDaliManager, m_modelLifetimeManager.LayoutModel, m_modelLifetimeManager.SystemModel));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Dali.Engine.DaliObserverRuntimeBlockFactory(SympholightDaliManager, m_modelLifetimeManager.LayoutModel, m_modelLifetimeManager.SystemModel));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.DaliGroup.Engine.DaliGroupRuntimeBlockFactory(m_modelLifetimeManager.DesignTimeWorkflowModel, SympholightDaliManager));
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Dali.Engine.DaliCommandSenderRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Dali.Engine.DaliCommandReceiverRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.EnOcean.Engine.EnOceanDimmerTableRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Engine.AdministrationUpdateRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Commons.Engine.CalendarRuntimeBlockFactory(DateTimeProvider));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.SymplTrace.Engine.SymplTraceControllerRuntimeBlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, FunctionalInterfaceProvider, SymplTraceInterfaceRepository));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.SymplTrace.Engine.SymplTraceDeviceRuntimeBlockFactory(DevicesManager, m_modelLifetimeManager.DesignTimeWorkflowModel, FunctionalInterfaceProvider));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.SymplTrace.Engine.SymplTraceSensorRuntimeBlockFactory(SymplTraceInterfaceRepository));
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Engine.RandomNumberRuntimeBlockFactory.Instance);
            // Takes OutputSequencer, so the output pipeline and sequencer must exist before this
            // method runs.
            RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Commons.Engine.PlayCueRuntimeBlockFactory(OutputSequencer, runtimeContent));
            RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.LedNet.Engine.LedNetSenderPushPixelRuntimeBlockFactory(m_configuration, m_hardwareBase, DevicesManager, (EngineCore)Engine, PlatformFeatures, ShowFileManager, runtimeContent));
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Misc.Engine.ContentGeneratorRuntimeBlockFactory());
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Misc.Engine.TimeFadeRuntimeBlockFactory());
			RuntimeWorkflowModel.RegisterBlockFactory(A.MultiDelayRuntimeBlockFactory.Instance);
			RuntimeWorkflowModel.RegisterBlockFactory(new Workflow.Blocks.Misc.Engine.UdpDmxRuntimeBlockFactory(UdpClientManager));
			RuntimeWorkflowModel.RegisterBlockFactory(Workflow.Blocks.Commons.Engine.RootControlRuntimeBlockFactory.Instance);

			// Runs after every factory is registered. Cleanup calls Deinitialize.
			WorkflowScheduler.Initialize();
			m_defaultLog.Info("WorkflowRuntime initialized");
		}

		/// <summary>
		/// Creates the action pad library and registers the null pixel, action trigger, button and
		/// action factories on the runtime content.
		/// </summary>
		private void InitializeLayoutModelAndEngine()
		{
			//Setup Render Engine Layout
			var engine = (EngineCore)Engine;

			// Uses the same exclusive temp PackageManager folder as the WebTouch handler in
			// SetupRestApi.
			ActionPadLibrary = new ActionPadLibrary(m_modelLifetimeManager.DesignTimeContent, engine.RuntimeContent, PathHelper.GetPath(RootPathKind.Temp, VersionedPath.Exclusive, PackageManagerDirectoryName));

			engine.RuntimeContent.Register(NullPixelContentObject.Factory);
			engine.RuntimeContent.Register(MediaImageActionTriggerFactory.Create(ActionPadLibrary, ShowFileManager));
			engine.RuntimeContent.Register(MediaVideoActionTriggerFactory.Create(ActionPadLibrary, ShowFileManager));
			// The button and toggle button factories receive null as their first argument and the
			// show file manager as their second.
			engine.RuntimeContent.Register(SympholightCore.ActionPad.ButtonObjectFactory.GetInstance(null, ShowFileManager));
			engine.RuntimeContent.Register(Torverex.Content.ActionPad.Controls.ContentModel.ApToggleButtonFactory.Instance(null, ShowFileManager));
			engine.RuntimeContent.Register(JitterActionTriggerFactory.Instance);
			engine.RuntimeContent.Register(ActionPadTriggerFactory.Create(ActionPadLibrary));
			engine.RuntimeContent.Register(MediaImageActionFactory.Instance);
			engine.RuntimeContent.Register(MediaVideoActionFactory.Instance);
			engine.RuntimeContent.Register(MediaAudioActionFactory.Instance);
			engine.RuntimeContent.Register(ColorEffectActionFactory.Instance);
			engine.RuntimeContent.Register(IntensityEffectActionFactory.Instance);
			engine.RuntimeContent.Register(RgbwEffectActionFactory.Instance);

			m_defaultLog.Info("Custokmizable objects initialized");
		}

		/// <summary>
		/// Runs on the synchronization target after the engine raised Failed, and reloads the
		/// current show through the show file manager.
		/// </summary>
		private void ReloadCurrentShowUnmodified()
		{
			ShowFileManager.ReloadShow();
		}

		/// <summary>
		/// Runs on the synchronization target after a recurring engine error when UnloadShowOnError
		/// is true. It replaces the show with a new one, passing true, and turns on the error
		/// indicator.
		/// </summary>
		private void UnloadCurrentShow()
		{
			ShowFileManager.CreateNewShow(true);
			PlatformFeatures.VisualizeError(true);
		}

		/// <summary>
		/// Recurring-error path that keeps the show loaded and only turns on the error indicator.
		/// </summary>
		private void HandleError()
		{
			PlatformFeatures.VisualizeError(true);
		}
    }
}
