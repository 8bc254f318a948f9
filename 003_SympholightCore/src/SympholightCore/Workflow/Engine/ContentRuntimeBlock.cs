using System;
using System.Collections.Generic;
using Torverex.Content.Model;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// Base of the runtime blocks of the content controls (the ActionPad's image, web frame,
    /// rectangle, ...): the block's target is the control's content object, which the block
    /// reaches as <see cref="Content"/>; when the target changes, <see cref="OnContentUpdated"/>
    /// brings the new control up to the block's ports and properties.
    /// </summary>
    /// <typeparam name="T">The runtime class of the control.</typeparam>
    internal abstract class ContentRuntimeBlock<T> : ContentObjectRuntimeBlock<T> where T : RuntimeContentObject
    {
        protected ContentRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, IBlockType type, RuntimeContent content, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance, string targetId)
            : base(owner, notifyInitialized, type, content, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance, targetId)
        {
        }

        /// <summary>
        /// The control the block acts on, or null when its target names no control of the class.
        /// </summary>
        protected new T Content
        {
            get { return RuntimeContentObject; }
        }

        /// <summary>
        /// Called after the block has changed to another control (either may be null).
        /// </summary>
        protected virtual void OnContentUpdated(T oldContent, T newContent)
        {
        }

        /// <summary>
        /// Once the block is set up, its control is brought up to the block's ports and
        /// properties as a newly targeted one would be.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            if (Content != null)
            {
                OnContentUpdated(null, Content);
            }
        }

        /// <summary>
        /// A block that does not handle its runs acts only through its connections, properties,
        /// control events and timer: a run has nothing to wait for and is done.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            return true;
        }

        /// <summary>
        /// Brings the block's outputs up to its control; the blocks call it when their control's
        /// properties change.
        /// </summary>
        internal virtual void UpdateOutputPorts()
        {
        }

        protected override void OnContentObjectChanged(T oldContentObject, T newContentObject)
        {
            base.OnContentObjectChanged(oldContentObject, newContentObject);
            OnContentUpdated(oldContentObject, newContentObject);
        }
    }
}
