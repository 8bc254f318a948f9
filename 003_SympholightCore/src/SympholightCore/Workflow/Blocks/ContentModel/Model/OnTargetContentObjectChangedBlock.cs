/*
 * Base for runtime blocks whose target id names a content object instance. The id is parsed to a
 * Guid and handed to an adapter whose ValueChanged event reaches subclasses through
 * OnTargetContentObjectChanged, with the old and new object. When the target id itself changes,
 * subclasses are told using instances looked up directly in the content model, and the adapter is
 * then swapped for one on the new id. OnDestroy unsubscribes and releases the current adapter.
 */
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Content.Model;

namespace SympholightCore.Workflow.Blocks.ContentModel.Model
{
    /// <summary>
    /// A base class for runtime blocks that control an object instance
    /// </summary>
    /// <typeparam name="TContentObject">The <see cref="RuntimeContentObject"/> managed by this class</typeparam>
    internal abstract class OnTargetContentObjectChangedBlock<TContentObject> : RuntimeBlock
        where TContentObject : RuntimeContentObject
    {
        /// <summary>
        /// Replaced, never mutated, when the target id changes; while held it is always subscribed
        /// by this block's handler.
        /// </summary>
        private TargetInstanceIdToContentObjectAdapter<TContentObject> _adapter;

        protected OnTargetContentObjectChangedBlock(RuntimeWorkflowModel workflow, INotifyInitialized owner, IBlockType blockType,
            RuntimeContent contentModel, Guid id, object? propertiesCookie, WorkflowScheduleModes schedulingMode, Guid typeId, String targetId)
            : base(workflow, owner, blockType, id, propertiesCookie, schedulingMode, typeId, targetId)
        {
            if (contentModel == null)
            {
                throw new ArgumentException(StringResources.ContentModelCannotBeNull);
            }

            // A target id that is not Guid text becomes Guid.Empty instead of throwing.
            if (!Guid.TryParse(targetId, out Guid parsedGuid))
            {
                parsedGuid = Guid.Empty;
            }

            this._adapter = new TargetInstanceIdToContentObjectAdapter<TContentObject>(contentModel, parsedGuid);
            this._adapter.ValueChanged += this.OnContentObjectChanged;
        }

        protected RuntimeContent RuntimeContentModel
        {
            get { return this._adapter.RuntimeContentModel; }
        }

        protected TContentObject? RuntimeContentObject
        {
            get { return this._adapter.ContentObject; }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The handler is unhooked before Release, so the released adapter keeps no reference
            // to this block's handler.
            this._adapter.ValueChanged -= OnContentObjectChanged;
            this._adapter.Release();
        }

        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            base.OnTargetIdChanged(newTargetId, oldTargetId);

            if (!Guid.TryParse(oldTargetId, out Guid oldTargetIdGuid))
            {
                oldTargetIdGuid = Guid.Empty;
            }

            if (!Guid.TryParse(newTargetId, out Guid newTargetIdGuid))
            {
                newTargetIdGuid = Guid.Empty;
            }

            // If a looked-up instance is not a TContentObject, the cast throws
            // InvalidCastException; a null lookup stays null.
            var oldContentObject = (TContentObject?)this.RuntimeContentModel.GetInstance(oldTargetIdGuid, false);
            var newContentObject = (TContentObject?)this.RuntimeContentModel.GetInstance(newTargetIdGuid, false);

            // This runs before the swap, so RuntimeContentObject still returns the old adapter's
            // object during the callback.
            this.OnTargetContentObjectChanged(oldContentObject, newContentObject);

            this._adapter.ValueChanged -= OnContentObjectChanged;
            this._adapter.Release();

            // The content model is carried over from the previous adapter; only the id changes.
            this._adapter = new TargetInstanceIdToContentObjectAdapter<TContentObject>(RuntimeContentModel, newTargetIdGuid);
            this._adapter.ValueChanged += this.OnContentObjectChanged;
        }

        protected virtual void OnTargetContentObjectChanged(TContentObject? oldContentObject, TContentObject? newContentObject)
        { }

        /// <summary>
        /// Forwards the adapter's old and new values unchanged, so subclasses see one callback for
        /// both kinds of change.
        /// </summary>
        private void OnContentObjectChanged(object? sender, ValueChangedEventArgs<TContentObject?> e)
        {
            this.OnTargetContentObjectChanged(e.OldValue, e.NewValue);
        }
    }
}
