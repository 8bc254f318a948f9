/*
 * Removes one item from a timeline track and restores it on undo, using the helpers of
 * BasicItemCommand. The constructor stores the item ID and its parent track ID. Execute passes a
 * PersistentTimelineLayoutItem by ref to RemoveItemFromTimeline, and undo hands the resulting
 * object to AddItemToTimeline for the same track. Both the execute check and the undo check need
 * the track ID to resolve to a TimelineLayoutTrack in the editor.
 */
using Torverex.Content.Model;
using Sympholight.Timeline.Control;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using SympholightCore.ContentModel;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;
using System;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// A command which removes a specific item from the timeline
    /// </summary>
    public class RemoveItemCommand : BasicItemCommand
    {
        /// <summary>
        /// Id of the track which contains this item
        /// </summary>
        private readonly Guid m_trackId;
        /// <summary>
        /// Id of the item
        /// </summary>
        private readonly Guid itemID;
        /// <summary>
        /// Model of all dependent objects
        /// </summary>
        private PersistentTimelineLayoutItem m_dependentObjects = new PersistentTimelineLayoutItem();

        /// <summary>
        /// Ctor 
        /// </summary>
        /// <param name="item">Items which shall be removed removed</param>
        /// <param name="editor">timeline editor</param>
        /// <param name="designTimeContent">design time container</param>
        /// <param name="runtime">runtime track</param>
        /// <param name="focus">delegate which handles focus</param>
        public RemoveItemCommand(ItemVM item, TimeLineEditor editor, DesignTimeContent designTimeContent, RuntimeContent runtime, CommandManager.FocusDelegate focus)
            : base(editor, designTimeContent, runtime, focus)
        {
            itemID = item.ItemModel.ID;
            m_trackId = item.ItemModel.Parent.ID;
            // An ID marks the item as one to back up, so that undo can build it again.
            m_dependentObjects.ID = itemID;
        }

        /// <summary>
        /// Gives other code in the assembly the ID of the item this command removes.
        /// </summary>
        internal Guid ItemId => itemID;

        protected override void ExecuteCore()
        {
            // The object is passed by ref, so the helper may swap in another object, and undo then
            // uses that one.
            RemoveItemFromTimeline(m_trackId, itemID, ref m_dependentObjects);
        }

        protected override void UnExecuteCore()
        {
            AddItemToTimeline(m_trackId, m_dependentObjects);
        }

        protected override bool CoreCanExecute()
        {
            // Execution also needs a non-empty item ID, so a Guid.Empty ID keeps the command from
            // running.
            return _editor.FindTreeItemFromTimeline(m_trackId) is TimelineLayoutTrack track && !itemID.Equals(Guid.Empty);
        }

        protected override bool CoreCanUnExecute()
        {
            // Undo needs the backup object, which execute may have replaced through the ref
            // parameter, to be non-null.
            return m_dependentObjects != null && _editor.FindTreeItemFromTimeline(m_trackId) is TimelineLayoutTrack track;
        }
    }
}
