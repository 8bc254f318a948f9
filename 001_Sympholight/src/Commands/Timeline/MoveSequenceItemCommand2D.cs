/*
 * Sets the 2D position property of a ChannelGroupEffect2DSequenceItem as an undoable command. The
 * constructor checks the content class and records the item ID, its owning container and its
 * current position. It also captures the merge handle shared with MoveLayoutElementsCommand.
 * Execute finds the item by ID and writes the new position. Undo first selects the item in the
 * timeline editor when the current sequence ID differs from the item ID, then writes the old
 * position back. A run of moves on one item merges into one undo step while the shared handle
 * stays unchanged.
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
    /// Command that is used to move a sequenceItem containing a 2d coordinate property
    /// </summary>
    public class MoveSequenceItemCommand2D : AbstractCommand
    {

        /// <summary>
        /// Sequence item id
        /// </summary>
        private readonly Guid _sequenceItemId;

        /// <summary>
        /// Design time content container for the sequence item
        /// </summary>
        private readonly DesignTimeContent _designTimeContent;

        /// <summary>
        /// old position of the sequence item
        /// </summary>
        private readonly Vector2D m_oldPosition;

        /// <summary>
        /// new position of the sequence item
        /// </summary>
        private Vector2D m_newPosition;

        /// <summary>
        /// the TimeLineEditor that contains the item to move
        /// </summary>
        private readonly TimeLineEditor _timeLineEditor;

        /// <summary>
        /// MergeHandle, which is used to merge this command with another command
        /// </summary>
        private readonly int m_myMergeHandle;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sequenceItem">sequence item to move</param>
        /// <param name="newPosition">new position of sequence item</param>
        /// <param name="timeLineEditor">the TimeLineEditor that contains the sequence item to move</param>
        public MoveSequenceItemCommand2D(DesignTimeContentObject sequenceItem, Vector2D newPosition, TimeLineEditor timeLineEditor)
            : base(A.RibbonTabSwitcher.FocusContent)
        {
            // Objects whose content class is not a kind of ChannelGroupEffect2DSequenceItem are
            // rejected with ArgumentException, so the position property read below belongs to the
            // expected class.
            if (!sequenceItem.Type.ContentClass.IsKindOf(ChannelGroupEffect2DSequenceItem.Class))
                throw new ArgumentException("The specified object isn't a ChannelGrouipEffectSequentItem");
            // The handle is captured at construction and compared in TryToMerge with the value
            // current at merge time, so any change of the shared handle between two moves ends the
            // merge run.
            m_myMergeHandle = CurrentMergeHandle;
            _sequenceItemId = sequenceItem.ID;
            _designTimeContent = sequenceItem.Owner;
            m_oldPosition = sequenceItem.GetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyPosition);
            m_newPosition = newPosition;
            _timeLineEditor = timeLineEditor;
        }

        /// <summary>
        /// Reads the handle kept by MoveLayoutElementsCommand, so the 2D, 3D and layout move
        /// commands all compare against the same value.
        /// </summary>
        private static int CurrentMergeHandle => MoveLayoutElementsCommand.CurrentMergeHandle;

        /// <summary>
        /// overridden from Command
        /// </summary>
        /// <param name="followingCommand">the follwing command</param>
        /// <returns>true, if follwing command could be merged with this command, else false</returns>
        public override bool TryToMerge(ICommand followingCommand)
        {
            MoveSequenceItemCommand2D command = followingCommand as MoveSequenceItemCommand2D;
            // Example: drags (0,0)→(5,0)→(9,3) on one item with an unchanged handle leave a single
            // command with old (0,0) and new (9,3).
            if (command != null && _sequenceItemId == command._sequenceItemId && m_myMergeHandle == CurrentMergeHandle)
            {
                m_newPosition = command.m_newPosition;
                return true;
            }
            return false;
        }

        protected override void ExecuteCore()
        {
            // The item is found by ID on every execute rather than held, so a redo writes to
            // whatever object the container now holds under that ID.
            _designTimeContent.Find(_sequenceItemId).SetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyPosition, m_newPosition);
        }

        protected override void UnExecuteCore()
        {
            DesignTimeContentObject sequenceItem = _designTimeContent.Find(_sequenceItemId);
            // Selection happens only when the editor's current sequence ID differs from the item
            // ID, and it is done before the old position is written.
            if (_timeLineEditor.CurrentSequence.ID != _sequenceItemId)
            {
                _timeLineEditor.SelectEffectItem(sequenceItem);
            }
            sequenceItem.SetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyPosition, m_oldPosition);
        }
    }
}
