/*
 * Gathers the services a system info block needs and builds a new block with them on each request.
 * It reads the high resolution counter once, when the factory is constructed, and passes that
 * reading to every block, so all blocks report uptime from the same starting point.
 */
namespace SympholightCore.Workflow.Blocks.Misc
{
    using System;
    using Torverex.Base.Utils;
    using Torverex.Content.Model;
    using Torverex.Contracts.Internal;
    using Torverex.Devices.DeviceManagement;
    using Torverex.OldRenderEngine.Engine.Core;
    using SympholightCore.ShowManagement.Persistence;
    using SympholightCore.Workflow.Blocks.Misc.Model;
    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Model.Descriptors;

    internal sealed class RuntimeSystemInfoBlockFactory : RuntimeBlockFactory
    {
        private readonly ISympholightConfigurationInternal configuration;
        private readonly SympholightHardwareBase hardware;
        private readonly DevicesManager devicesManager;
        private readonly EngineCore engine;
        /// <summary>
        /// The only field not taken from a constructor argument; it is filled from the counter
        /// below.
        /// </summary>
        private readonly long fiveHertzHighSpeedCounterMicros;
        private readonly IPlatformFeatures platformFeatures;
        private readonly ShowFileManager showManager;
        private readonly RuntimeContent content;

        public RuntimeSystemInfoBlockFactory(
            ISympholightConfigurationInternal configuration,
            SympholightHardwareBase hardware,
            DevicesManager devicesManager,
            EngineCore engine,
            IPlatformFeatures platformFeatures,
            ShowFileManager showManager,
            RuntimeContent content)
            : base(SystemInfoBlock.Type)
        {
            this.configuration = configuration;
            this.hardware = hardware;
            this.devicesManager = devicesManager;
            this.engine = engine;
            // Captured at factory construction, not block construction, so a block created later
            // still measures uptime from this moment.
            this.fiveHertzHighSpeedCounterMicros = HighResolutionCounter.MicrosValue;
            this.platformFeatures = platformFeatures;
            this.showManager = showManager;
            this.content = content;
        }

        /// <summary>
        /// Each call creates a new block, but all blocks share the configuration, device manager,
        /// engine, platform features, show manager and content held here.
        /// </summary>
        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized isInitializedCallback, Guid definitionId, object parent, WorkflowScheduleModes schedule, Guid instanceId)
        {
            return new RuntimeSystemInfoBlock(
                model,
                isInitializedCallback,
                definitionId,
                parent,
                schedule,
                instanceId,
                this.configuration,
                this.hardware,
                this.devicesManager,
                this.engine,
                this.fiveHertzHighSpeedCounterMicros,
                this.platformFeatures,
                this.showManager,
                this.content);
        }
    }
}
