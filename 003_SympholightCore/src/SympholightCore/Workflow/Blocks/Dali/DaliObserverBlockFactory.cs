using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Sympholight.Workflow.Model;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// This class provides instances of the block type for the runtime engine.
    /// </summary>
    internal sealed class DaliObserverBlockFactory : RuntimeBlockFactory
    {
        #region Constructors
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="daliManager">Dali manager</param>
        /// <param name="layoutModel">Layout model</param>
        /// <param name="systemModel">System model</param>
        /// <exception cref="ArgumentNullException">if any of the properties are null</exception>
        public DaliObserverBlockFactory(ExternalDaliManager daliManager, LayoutModel layoutModel, ISystemModel systemModel) :
            base(DaliObserverBlock.RealBlockType)
        {
            // All three dependencies are handed to every block instance, so they are rejected up
            // front instead of failing later inside a block.
            if (daliManager == null)
            {
                throw new ArgumentNullException(nameof(daliManager));
            }
            if (layoutModel == null)
            {
                throw new ArgumentNullException(nameof(layoutModel));
            }
            if (systemModel == null)
            {
                throw new ArgumentNullException(nameof(systemModel));
            }

            // One shared set of managers and models is passed to every DaliObserver this factory
            // creates.
            m_daliManager = daliManager;
            m_layoutModel = layoutModel;
            m_systemModel = systemModel;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Create a runtime instance of the designtime workflow block.
        /// </summary>
        /// <returns>Runtime block instance</returns>
        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel runtimeOwner, INotifyInitialized initHandler, Guid blockId,
            object metaDataDescriptor, WorkflowScheduleModes scheduleMode, Guid instanceId)
        {
            // No workflowId is passed, so the block's default applies.
            return new DaliObserver(runtimeOwner, initHandler, DaliObserverBlock.RealBlockType, blockId, metaDataDescriptor, scheduleMode, instanceId, m_daliManager, m_layoutModel, m_systemModel);
        }
        #endregion

        #region Members
        private readonly ExternalDaliManager m_daliManager;
        private readonly ISystemModel m_systemModel;
        private readonly LayoutModel m_layoutModel;
        #endregion
    }

}
