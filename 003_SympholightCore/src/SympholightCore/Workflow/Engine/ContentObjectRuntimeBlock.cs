using System;
using Torverex.Content.Model;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// Base of runtime blocks that act on one content object of the show (a sequence, a scene, a
    /// mutex group...). The block's target id is the id of the design-time content object; the
    /// block holds the runtime object of that id and follows the target when it changes.
    /// </summary>
    /// <typeparam name="T">The runtime class of the content objects the block acts on.</typeparam>
    internal abstract class ContentObjectRuntimeBlock<T> : RuntimeBlock where T : RuntimeContentObject
    {
        private readonly RuntimeContent content;
        private T runtimeContentObject;

        protected ContentObjectRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, IBlockType type, RuntimeContent content, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance, string targetId)
            : base(owner, notifyInitialized, type, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance, targetId)
        {
            this.content = content;
            runtimeContentObject = Resolve(targetId);
        }

        /// <summary>
        /// The content object the block acts on, or null when the target is empty, is not a
        /// content object id, or names an object of another class.
        /// </summary>
        protected T RuntimeContentObject
        {
            get { return runtimeContentObject; }
        }

        /// <summary>
        /// The runtime content the targets are looked up in.
        /// </summary>
        protected RuntimeContent Content
        {
            get { return content; }
        }

        /// <summary>
        /// Called after the block has changed to another content object (either may be null).
        /// </summary>
        protected virtual void OnContentObjectChanged(T oldContentObject, T newContentObject)
        {
        }

        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            base.OnTargetIdChanged(newTargetId, oldTargetId);

            var oldContentObject = runtimeContentObject;
            var newContentObject = Resolve(newTargetId);
            if (!ReferenceEquals(oldContentObject, newContentObject))
            {
                runtimeContentObject = newContentObject;
                oldContentObject?.Release();
                OnContentObjectChanged(oldContentObject, newContentObject);
            }
            else
            {
                // The same object was looked up again: only one use is kept.
                newContentObject?.Release();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            runtimeContentObject?.Release();
            runtimeContentObject = null;
        }

        private T Resolve(string targetId)
        {
            Guid id;
            if (content == null || string.IsNullOrEmpty(targetId) || !Guid.TryParse(targetId, out id))
            {
                return null;
            }

            var contentObject = content.GetInstance(id, true);
            var typed = contentObject as T;
            if (typed == null)
            {
                contentObject?.Release();
            }
            return typed;
        }
    }
}
