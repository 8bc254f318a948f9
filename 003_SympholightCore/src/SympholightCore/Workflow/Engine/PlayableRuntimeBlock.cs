using System;
using Torverex.Content.Model;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// Base of runtime blocks that drive a playable content object of the show (a mutex group...):
    /// the object the block's target names is held as the playable item, and the block hears when
    /// the target moves to another object.
    /// </summary>
    internal abstract class PlayableRuntimeBlock<T> : ContentObjectRuntimeBlock<T> where T : RuntimeContentObject
    {
        /// <summary>The playable item, or null while the target names none.</summary>
        protected volatile T _playableItem;

        protected PlayableRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, IBlockType type, RuntimeContent content, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance, string targetId)
            : base(owner, notifyInitialized, type, content, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance, targetId)
        {
            _playableItem = RuntimeContentObject;
            if (_playableItem != null)
            {
                OnStringConvertablePlayableItemChanged(null, _playableItem);
            }
        }

        /// <summary>Called after the playable item has changed (either may be null).</summary>
        protected virtual void OnStringConvertablePlayableItemChanged(T oldItem, T newItem)
        {
        }

        protected override void OnContentObjectChanged(T oldContentObject, T newContentObject)
        {
            base.OnContentObjectChanged(oldContentObject, newContentObject);
            _playableItem = newContentObject;
            OnStringConvertablePlayableItemChanged(oldContentObject, newContentObject);
        }
    }
}
