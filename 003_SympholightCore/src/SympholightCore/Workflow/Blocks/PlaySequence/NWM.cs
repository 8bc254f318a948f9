/*
 * Fires the block's do port a single time after the render engine raises Started or the show file
 * manager raises FinishLoad. The constructor subscribes one handler to both events and OnDestroy
 * removes it again. Each event passes TryStartOnce to StartImmediate, and attempts continue on
 * later events until one TryStart succeeds. Runs compute nothing, and the factory carries the same
 * show file manager and render engine into every block it builds.
 */
using System;
using SympholightCore.ResourceModel.Sequence.Persistence;
using Torverex.Translations;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System.Collections.Generic;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Utils;


namespace SympholightCore.Workflow.Blocks.PlaySequence
{
    internal sealed class PlaySequencePersistenceChannelRuntimeBlock : RuntimeBlock
    {
        private readonly IShowFileManager showFileManager;
        private readonly EngineCore renderEngine;
        /// <summary>
        /// Resolved once in the constructor and started only by TryStartOnce.
        /// </summary>
        private readonly IEngineStartable doPort;

        /// <summary>
        /// Set to true by the first successful TryStart, which stops further attempts; a failed
        /// attempt leaves it false so the next event tries again.
        /// </summary>
        private bool started;

        /// <summary>
        /// Class constructor.
        /// </summary>
        public PlaySequencePersistenceChannelRuntimeBlock(
                                                        RuntimeWorkflowModel owner,
                                                        INotifyInitialized notifier,
                                                        Guid blockID,
                                                        object blockDescriptorInstance,
                                                        IShowFileManager showFileManager,
                                                        EngineCore renderEngine,
                                                        WorkflowScheduleModes scheduleMode,
                                                        Guid scheduleModeGroupId
                                                        ) : base(owner,
                                                                 notifier,
                                                                 PlaySequencePersistenceChannel.Descriptor,
                                                                 blockID,
                                                                 blockDescriptorInstance,
                                                                 scheduleMode,
                                                                 scheduleModeGroupId,
                                                                 null)
        {
            this.showFileManager = showFileManager;
            this.renderEngine = renderEngine;
            // Resolved before subscribing, since the handler uses doPort as soon as an event
            // fires; the direct cast throws if the port does not implement IEngineStartable.
            this.doPort = (IEngineStartable)this.GetPort(PlaySequencePersistenceChannel.DoPort);

            // Both events share one handler, so whichever fires first makes the attempt, and a
            // later event finds started already set if that attempt succeeded.
            this.renderEngine.Started += StartConditionHandler;
            this.showFileManager.FinishLoad += StartConditionHandler;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Removing the handlers drops the references that the engine and show file manager
            // hold to this block, so a destroyed block makes no further start attempts.
            this.renderEngine.Started -= StartConditionHandler;
            this.showFileManager.FinishLoad -= StartConditionHandler;
        }

        protected override bool RunInternal(
                                            object initiator,
                                            object initiatorDescriptor,
                                            RuntimePort remoteInitiator,
                                            out List<RuntimeBlock> waitingForBlocks,
                                            ref bool blockRequestedReschedule
                                            )
        {
            // Nothing is awaited and nothing is computed here; the do port is fired only from the
            // event path.
            waitingForBlocks = null;

            return true;
        }

        private void StartConditionHandler(object sender, EventArgs e)
        {
            // The sender and event arguments are ignored; only the fact that either event fired
            // matters.
            StartImmediate(TryStartOnce);
        }

        private void TryStartOnce()
        {
            if (!started)
            {
                started = this.doPort.TryStart();
            }
        }
    }

    /// <summary>
    /// Factory class used for building simple persistence play sequence blocks.
    /// </summary>
    internal sealed class PlaySequencePersistenceChannelRuntimeBlockFactory : RuntimeBlockFactory
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        public PlaySequencePersistenceChannelRuntimeBlockFactory(
            IShowFileManager showFileManager, EngineCore renderEngine) : base(PlaySequencePersistenceChannel.Descriptor)
        {
            // Both services are kept for the factory's lifetime and passed as the same instances
            // to every block it creates.
            this.showFileManager = showFileManager;
            this.renderEngine = renderEngine;
        }


        private readonly IShowFileManager showFileManager;
        private readonly EngineCore renderEngine;

        internal override RuntimeBlock CreateRuntimeBlock(
                                                        RuntimeWorkflowModel owner,
                                                        INotifyInitialized notifier,
                                                        Guid blockID,
                                                        object blockDescriptorInstance,
                                                        WorkflowScheduleModes scheduleMode,
                                                        Guid scheduleModeGroupId)
        {
            return new PlaySequencePersistenceChannelRuntimeBlock(owner,
                                                                  notifier,
                                                                  blockID,
                                                                  blockDescriptorInstance,
                                                                  this.showFileManager,
                                                                  this.renderEngine,
                                                                  scheduleMode,
                                                                  scheduleModeGroupId);
        }
    }
}
