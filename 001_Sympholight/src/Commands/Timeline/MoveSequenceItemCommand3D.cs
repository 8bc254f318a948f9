/*
 * Sets the 3D position property of a ChannelGroupEffect3DSequenceItem as an undoable command, in
 * the same way as the 2D variant. The constructor checks the class, then stores the item ID, its
 * owning container, the current position and the current shared merge handle. Execute looks the
 * item up by ID and applies the new position. Undo selects the item in the timeline editor when
 * the current sequence ID is not the item ID, then restores the old position. Successive moves of
 * one item merge only while the shared handle is unchanged.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.Sequencer;
using Torverex.Scripting.Compatibility;
using Sympholight.Commands.Layouts;
using Sympholight.Timeline.Control;
using System;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// Command that is used to move a sequenceItem containing a 3d coordinate property
    /// </summary>
    public class MoveSequenceItemCommand3D : AbstractCommand
    {

        /// <summary>
        /// Sequence item id
        /// </summary>
        private readonly Guid _sequenceItemId;

        /// <summary>
        /// design time container for the sequence item
        /// </summary>
        private readonly DesignTimeContent m_designTimeContent;

        /// <summary>
        /// old position of the sequence item
        /// </summary>
        private readonly Vector3D m_oldPosition;

        /// <summary>
        /// new position of the sequence item
        /// </summary>
        private Vector3D m_newPosition;

        /// <summary>
        /// the TimeLineEditor that contains the item to move
        /// </summary>
        private readonly TimeLineEditor _timeLineEditor;

        /// <summary>
        /// MergeHandle, which is used to merge this command with another command
        /// </summary>
        private readonly int _myMergeHandle;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sequenceItem">sequence item to move</param>
        /// <param name="newPosition">new position of sequence item</param>
        /// <param name="timeLineEditor">the TimeLineEditor that contains the sequence item to move</param>
        public MoveSequenceItemCommand3D(DesignTimeContentObject sequenceItem, Vector3D newPosition, TimeLineEditor timeLineEditor)
            : base(A.RibbonTabSwitcher.FocusContent)
        {
            // A content class that is not a kind of ChannelGroupEffect3DSequenceItem causes
            // ArgumentException, which guarantees the Vector3D position property used below
            // exists.
            if (!sequenceItem.Type.ContentClass.IsKindOf(ChannelGroupEffect3DSequenceItem.Class))
                throw new ArgumentException("The specified object isn't a ChannelGrouipEffectSequentItem");
            // The handle value at construction is kept so that TryToMerge can tell whether the
            // shared handle has moved on since this command was built.
            _myMergeHandle = CurrentMergeHandle;
            _sequenceItemId = sequenceItem.ID;
            m_designTimeContent = sequenceItem.Owner;
            m_oldPosition = sequenceItem.GetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPosition);
            m_newPosition = newPosition;
            _timeLineEditor = timeLineEditor;
        }

        /// <summary>
        /// Shares the counter held by MoveLayoutElementsCommand with the 2D and layout move
        /// commands.
        /// </summary>
        private static int CurrentMergeHandle => MoveLayoutElementsCommand.CurrentMergeHandle;

        /// <summary>
        /// overridden from Command
        /// </summary>
        /// <param name="followingCommand">the follwing command</param>
        /// <returns>true, if follwing command could be merged with this command, else false</returns>
        public override bool TryToMerge(ICommand followingCommand)
        {
            MoveSequenceItemCommand3D command = followingCommand as MoveSequenceItemCommand3D;
            // Example: moves (0,0,0)→(1,2,3)→(4,4,4) on one item with an unchanged handle merge
            // into one command from (0,0,0) to (4,4,4). If the handle changes between them, the
            // second move becomes its own undo step.
            if (command != null && _sequenceItemId == command._sequenceItemId && _myMergeHandle == CurrentMergeHandle)
            {
                m_newPosition = command.m_newPosition;
                return true;
            }
            return false;
        }

        protected override void ExecuteCore()
        {
            // The ID lookup runs on each execute, so redo reaches the object the container
            // currently holds under that ID.
            m_designTimeContent.Find(_sequenceItemId).SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPosition, m_newPosition);
        }

        protected override void UnExecuteCore()
        {
            DesignTimeContentObject sequenceItem = m_designTimeContent.Find(_sequenceItemId);
            // The item is selected only when the editor's current sequence is a different object,
            // and this happens before the old value is written back.
            if (_timeLineEditor.CurrentSequence.ID != _sequenceItemId)
            {
                _timeLineEditor.SelectEffectItem(sequenceItem);
            }

            sequenceItem.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPosition, m_oldPosition);
        }
    }
}
