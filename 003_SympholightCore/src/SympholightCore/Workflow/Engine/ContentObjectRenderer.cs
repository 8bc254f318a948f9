using System;
using Torverex.Content.Model;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// An output block that renders to the content object its design-time block targets (a
    /// sequence, for the sequence renderer): the values arriving on its inputs go to that object.
    /// </summary>
    internal abstract class ContentObjectRenderer<T> : ContentObjectRuntimeBlock<T> where T : RuntimeContentObject
    {
        protected ContentObjectRenderer(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, IBlockType type, RuntimeContent content, Guid blockId,
            object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance, string targetId)
            : base(owner, notifyInitialized, type, content, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance, targetId)
        {
        }

        /// <summary>
        /// The targeted content object, or null when the target names none of this class.
        /// </summary>
        protected T RenderableObject
        {
            get { return RuntimeContentObject; }
        }
    }
}
