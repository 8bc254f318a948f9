namespace SympholightCore {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Torverex.Contracts.Internal;
    using Torverex.Contracts.Internal.Common;
    using Torverex.Contracts.Internal.KeyValueStore;
    using Torverex.Contracts.Internal.PublishSubscribe;
    using log4net;

    /// <summary>
    ///     The DistributedLightingSystem class is responsible for abstracting away complexity of lifetime management of
    ///     infrastructure for the lighting engine and live engine. It handles comings and goings of services and react with
    ///     appropriate action, trying to keep the lighting system running.
    /// </summary>
    public class DistributedLightingSystem : IDistributedLightingSystem, IDisposable {
        private static string MethodClassName;
        private static string MethodLine;
        readonly IPublishSubscribe m_EngineRestartPublisher;
        readonly IDatabaseManagement m_DatabaseManagement;
        readonly IRenderEngineManagement m_RenderEngineManagement;
        readonly IDataStoreConnector m_DataStoreConnector;
        readonly IPublishSubscribeConnector m_PublishSubscribeConnector;
        readonly IKeyValueStoreAccessor<string> m_KeyValueStoreAccessor;
        readonly ILog m_Logger;
        /// <summary>
        /// The EngineInstances property returns this same list, not a copy. Ids added by callers
        /// and ids added in AddLiveRenderEngine end up in one list.
        /// </summary>
        readonly IList<IEngineInstanceId> m_EngineInstances;
        private readonly IEngineConfigurationBuilder _configurationBuilder;
        /// <summary>
        /// Keyed by engine id, so the equality of IEngineInstanceId decides what counts as the same
        /// engine. Entries are only ever added, in AddLiveRenderEngine.
        /// </summary>
        readonly Dictionary<IEngineInstanceId, IEngineConfiguration> m_LiveEngineConfigurations =
            new Dictionary<IEngineInstanceId, IEngineConfiguration>();
        private bool _disposed;


        /// <summary>
        ///     Creates a new instance of the DistributedLightingSystem.
        /// </summary>
        /// <param name="repositoryContainer">RepositoryContainer</param>
        /// <param name="databaseManagement">DatabaseManagement</param>
        /// <param name="renderEngineManagement">RenderEngineManagement</param>
        /// <param name="dataStoreConnector">DataStoreConnector</param>
        /// <param name="pubSubConnector">PublishSubscribeConnector</param>
        /// <param name="configBuilder">Engine Configuration Builder</param>
        /// <param name="keyValueStoreAccessor">KeyValueStoreAccessor</param>
        /// <param name="publishSubscribe">PublishSubscribe</param>
        /// <param name="logger">logger</param>
        /// <exception cref="ArgumentNullException"></exception>
        public DistributedLightingSystem(IRepositoryContainer repositoryContainer, IDatabaseManagement databaseManagement,
            IRenderEngineManagement renderEngineManagement, IDataStoreConnector dataStoreConnector,
            IPublishSubscribeConnector pubSubConnector, IEngineConfigurationBuilder configBuilder,
            IKeyValueStoreAccessor<string> keyValueStoreAccessor, IPublishSubscribe publishSubscribe, ILog logger) {
            if (repositoryContainer == null) throw new ArgumentNullException(nameof(repositoryContainer));
            if (databaseManagement == null) throw new ArgumentNullException(nameof(databaseManagement));
            if (renderEngineManagement == null) throw new ArgumentNullException(nameof(renderEngineManagement));
            if (dataStoreConnector == null) throw new ArgumentNullException(nameof(dataStoreConnector));
            if (pubSubConnector == null) throw new ArgumentNullException(nameof(pubSubConnector));
            if (configBuilder == null) throw new ArgumentNullException(nameof(configBuilder));
            if (keyValueStoreAccessor == null) throw new ArgumentNullException(nameof(keyValueStoreAccessor));
            if (publishSubscribe == null) throw new ArgumentNullException(nameof(publishSubscribe));
            if (logger == null) throw new ArgumentNullException(nameof(logger));

            this.m_DatabaseManagement = databaseManagement;
            this.m_RenderEngineManagement = renderEngineManagement;
            this.m_DataStoreConnector = dataStoreConnector;
            this.m_PublishSubscribeConnector = pubSubConnector;
            this._configurationBuilder = configBuilder;
            this.m_KeyValueStoreAccessor = keyValueStoreAccessor;
            this.m_EngineRestartPublisher = publishSubscribe;
            this.m_Logger = logger;

            // These five subscriptions are removed one by one in Dispose. Any handler added or
            // removed here must be matched there.
            this.m_DatabaseManagement.ServiceStatusChanged += this.DatabaseStatusChanged;
            this.m_DataStoreConnector.DataStoreConnected += this.DataStoreConnected;
            this.m_DataStoreConnector.DataStoreDisconnecting +=
                this.DataStoreDisconnecting;
            this.m_PublishSubscribeConnector.PublishSubscribeServiceConnected +=
                this.PublishSubscribeConnected;
            this.m_PublishSubscribeConnector.PublishSubscribeServiceDisconnecting +=
                this.PublishSubscribeDisconnecting;

            this.m_EngineInstances = new List<IEngineInstanceId>();
        }

        /// <summary>
        ///     EventHandler for PublishSubscribe service disconnecting notification..
        /// </summary>
        /// <param name="sender">the Object to use as Sender</param>
        /// <param name="e">the ConnectionEventArgs to describe the disconnection</param>
        private void PublishSubscribeDisconnecting(object sender, ConnectionEventArgs e) {
            // do nothing
        }

        /// <summary>
        ///     EventHandler for PublishSubscriber service connected notification.
        /// </summary>
        /// <param name="sender">the Object to use as Sender</param>
        /// <param name="e">the ConnectionEventArgs to describe the connection</param>
        private void PublishSubscribeConnected(object sender, ConnectionEventArgs e) {
            // do nothing
        }

        /// <summary>
        ///     EventHandler for data store disconnected notification.
        /// </summary>
        /// <param name="sender">the Object to use as Sender</param>
        /// <param name="e">the ConnectionEventArgs to describe the disconnection</param>
        private void DataStoreDisconnecting(object sender, ConnectionEventArgs e) {
            // Runs on the disconnecting notification, so the key-value store is persisted while
            // the data store is still attached.
            this.m_KeyValueStoreAccessor.Save();
        }

        /// <summary>
        ///     EventHandler for data store connected notification.
        /// </summary>
        /// <param name="sender">the Object to use as Sender</param>
        /// <param name="e">the ConnectionEventArgs to describe the connection</param>
        private void DataStoreConnected(object sender, ConnectionEventArgs e) {
            // After a (re)connection, every live configuration is synchronized again. With no
            // engines added, nothing happens.
            foreach (IEngineConfiguration config in this.m_LiveEngineConfigurations.Values)
                config.Synchronize();
        }

        /// <summary>
        ///     EventHandler for service status updates.
        /// </summary>
        /// <param name="sender">the Object to use as Sender</param>
        /// <param name="e">the ServiceStatus to describe the status of the service</param>
        /// <exception cref="InvalidEnumArgumentException"></exception>
        private void DatabaseStatusChanged(object sender, ValueEventArgs<ServiceStatus> e) {
            // The database status drives the other connections. Running opens the data store, then
            // publish-subscribe. Stopped closes both. Failed only logs and leaves connections as
            // they are.
            switch (e.Value) {
                case ServiceStatus.Failed:
                    this.m_Logger.Fatal("Cannot run without a database. Failing...");
                    break;
                case ServiceStatus.Running:
                    this.m_Logger.Info("UpdateServiceStatus -> Connecting to data store");
                    // A failed data store connection is logged as fatal but does not prevent the
                    // publish-subscribe connection attempt.
                    if (this.m_DataStoreConnector.Connect())
                        this.m_Logger.Info("Connection to data store started.");
                    else
                        this.m_Logger.Fatal("Could not connect to data store.");

                    this.m_Logger.Info("UpdateServiceStatus -> Connecting to publish-subscribe service");
                    if (this.m_PublishSubscribeConnector.Connect())
                        this.m_Logger.Info("Connected to publish-subscribe service.");
                    else
                        this.m_Logger.Fatal("Could not connect to publish-subscribe service.");
                    break;
                case ServiceStatus.Stopped:
                    // Closed in the reverse order to how they are opened for Running.
                    this.m_DataStoreConnector.Close();
                    this.m_PublishSubscribeConnector.Close();
                    this.m_Logger.Info("Closed connection to database, and data storage.");
                    this.m_Logger.Info("All services closed.");
                    break;
                case ServiceStatus.ShuttingDown:
                case ServiceStatus.FinishingStartUp:
                    //do nothing
                    break;
                default:
                    // Any ServiceStatus value without a case throws back to whoever raised the
                    // event. A new enum member needs a case here.
                    throw new InvalidEnumArgumentException();
            }
        }

        /// <summary>
        ///     Start the database using the DatabaseManagement interface.
        /// </summary>
        /// <returns>returns true if the database starts successfully</returns>
        public bool StartDatabase() {
            return this.m_DatabaseManagement.StartDatabase();
        }

        /// <summary>
        ///     Stops the database if one exists
        /// </summary>
        /// <returns>returns true if the database stops successfully</returns>
        public bool StopDatabase() {
            return this.m_DatabaseManagement.StopDatabase();
        }

        /// <summary>
        ///     start the Render Engine on the machine.
        /// </summary>
        /// <returns>returns true if the render engine starts up successfully</returns>
        public bool StartRenderEngine() {
            return this.m_RenderEngineManagement.StartRenderEngine();
        }

        /// <summary>
        ///     stop the Render Engine on the machine.
        /// </summary>
        /// <returns>returns true if the render engine stops</returns>
        public bool StopRenderEngine() {
            return this.m_RenderEngineManagement.StopRenderEngine();
        }

        /// <summary>
        ///     Publishes an error state reset for all of the Lighting engines via the publish subscribe service.
        /// </summary>
        public void ResetErrorState() {
            // The empty payload is the form used for all engines. The overload below sends a
            // single engine's id instead.
            this.m_EngineRestartPublisher.Publish("reset_err_state", string.Empty);
        }

        /// <summary>
        ///     Publishes an error state reset for the Lighting engine with the engineInstanceId via the publish subscribe service.
        /// </summary>
        public void ResetErrorState(IEngineInstanceId engineInstanceId) {
            // The payload is the id's ToString() text. A null id throws NullReferenceException
            // here.
            this.m_EngineRestartPublisher.Publish("reset_err_state", engineInstanceId.ToString());
        }

        /// <summary>
        ///     property to return the EngineInstances.
        /// </summary>
        public IList<IEngineInstanceId> EngineInstances {
            get { return this.m_EngineInstances; }
        }

        /// <summary>
        ///     Returns the engine configuration based on engineInstanceId.
        /// </summary>
        /// <param name="engineInstanceId">engineInstanceId</param>
        /// <returns>returns the engine configuration</returns>
        public IEngineConfiguration GetEngineConfiguration(IEngineInstanceId engineInstanceId) {
            IEngineConfiguration config;
            // An unknown id returns null rather than throwing. A null id makes TryGetValue throw
            // ArgumentNullException.
            if (this.m_LiveEngineConfigurations.TryGetValue(engineInstanceId, out config)) return config;
            return null;
        }

        /// <summary>
        ///     Adds Live render engine into the engine configuration builder.
        ///     Then will add it into the lighting engines engine configuration
        /// </summary>
        /// <param name="liveRenderEngine">liveRenderEngine</param>
        public void AddLiveRenderEngine(ILiveEngineENetInterface liveRenderEngine) {
            IEngineConfiguration config;

            // Only the first call for an id builds a configuration. Later calls reuse the stored
            // one.
            if (!this.m_LiveEngineConfigurations.TryGetValue(liveRenderEngine.EngineId, out config)) {
                // The id list is public and may already hold this id, so the check keeps it free
                // of duplicates.
                if (!this.EngineInstances.Contains(liveRenderEngine.EngineId))
                    this.EngineInstances.Add(liveRenderEngine.EngineId);

                config = this._configurationBuilder.BuildConfiguration(liveRenderEngine.EngineId);
                this.m_LiveEngineConfigurations.Add(liveRenderEngine.EngineId, config);
            }

            // Runs on every call, so adding an engine that is already known forces a
            // resynchronization.
            config.Synchronize();
        }

        /// <summary>
        ///     This method is used to called when a RenderEngine Is removed from the DistributedLightingSystem
        /// </summary>
        /// <param name="liveRenderEngine"></param>
        public void RemoveLiveRenderEngine(ILiveEngineENetInterface liveRenderEngine) {
            // do nothing
        }

        #region IDisposable

        /// <summary>
        ///     Dispose.
        /// </summary>
        /// <param name="disposing">disposing</param>
        protected virtual void Dispose(bool disposing) {
            // The flag makes repeated Dispose calls harmless, because the handlers are detached at
            // most once.
            if (!this._disposed) {
                // Handlers are detached only on the disposing path. With false, the object is just
                // marked disposed.
                if (disposing)
                    if (this.m_DatabaseManagement != null) {
                        this.m_DatabaseManagement.ServiceStatusChanged -= this.DatabaseStatusChanged;
                        this.m_DataStoreConnector.DataStoreConnected -= this.DataStoreConnected;
                        this.m_DataStoreConnector.DataStoreDisconnecting -=
                            this.DataStoreDisconnecting;
                        this.m_PublishSubscribeConnector.PublishSubscribeServiceConnected -=
                            this.PublishSubscribeConnected;
                        this.m_PublishSubscribeConnector.PublishSubscribeServiceDisconnecting -=
                            this.PublishSubscribeDisconnecting;
                    }

                this._disposed = true;
            }
        }

        /// <summary>
        ///     Dispose
        /// </summary>
        public void Dispose() {
            // Do not change this code. Put cleanup code in Dispose(disposing) method
            this.Dispose(true);
        }

        #endregion
    }
}
