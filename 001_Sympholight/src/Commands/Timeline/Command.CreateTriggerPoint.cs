/*
 * Adds a trigger point at a fixed position to the sequence currently open in the editor, and
 * removes it on undo. Execute creates the content object, adds it to the sequence's trigger-point
 * collection, gives it a unique identifier and a display name, and then shows it as a cue in the
 * timeline. The generated identifier is the only state that undo uses: it finds the trigger point
 * again by that identifier among the trigger points of whatever sequence is current when undo
 * runs. Each execute, redo included, creates a new object with a fresh Guid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Torverex.Content.Model;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;

namespace Sympholight.Commands.Timeline
{
    public class CreateTriggerPointCommand : AbstractCommand
    {
        private readonly DesignTimeContent _designTimeContent;
        private readonly Sympholight.Timeline.Control.TimeLineEditor _editor;
        private readonly long _position;
        /// <summary>
        /// Holds the unique identifier assigned by ExecuteCore (not the display name);
        /// UnExecuteCore matches trigger points against it.
        /// </summary>
        private string _displayName;

        internal CreateTriggerPointCommand(long position, DesignTimeContentObject sequenceObj, Sympholight.Timeline.Control.TimeLineEditor editor,
            CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _designTimeContent = sequenceObj.Owner;
            _editor = editor;
            _position = position;
        }

        protected override void ExecuteCore()
        {
            DesignTimeContentObject trackContainingTriggersContent = _editor.CurrentSequence;

            if (trackContainingTriggersContent == null)
            {
                // Without a current sequence there is nowhere to attach the trigger point, so
                // execute fails rather than creating an orphan object.
                throw new ObjectNotFoundException("Invalid layout group context given.");
            }

            // save move/select state
            _editor.DisableModifiedFlagMonitoring();

            // create the trigger point in the content object
            DesignTimeContentObject newTriggerpoint = _designTimeContent.CreateObject(SequenceTriggerPoint.Type, Guid.NewGuid());
            newTriggerpoint.SetPropertyValue(SequenceTriggerPoint.PropertyPosition, _position);
            ((ObjectRefCollectionDesignTimeProperty)trackContainingTriggersContent.GetProperty(Sequence.PropertyTriggerPoints)).AddCollectionValue(newTriggerpoint);

            var identifier = trackContainingTriggersContent.GetPropertyValue(BaseContentClass.PropertyIdentifier);
            var displayName = trackContainingTriggersContent.GetPropertyValue(BaseContentClass.PropertyDisplayName);
            // The base identifier is the sequence identifier followed by ".TriggerPoint/", the
            // trigger-point type identifier and a slash; GetUniqueIdentifier then turns it into
            // one not yet used in the content.
            var expectedIdentifier = identifier + ".TriggerPoint/" + newTriggerpoint.Type.Identifier + "/";

            _displayName = _designTimeContent.GetUniqueIdentifier(newTriggerpoint.Type, expectedIdentifier);
            newTriggerpoint.SetPropertyValue(BaseContentClass.PropertyIdentifier, _displayName);

            // The display name is the identifier with every occurrence of the sequence identifier
            // swapped for the sequence display name, e.g. identifier "Seq1" and display name
            // "Intro" turn "Seq1.TriggerPoint/T/" into "Intro.TriggerPoint/T/".
            var newDisplayName = _displayName.Replace(identifier, displayName);
            newTriggerpoint.SetPropertyValue(BaseContentClass.PropertyDisplayName, newDisplayName);

            // insert the new trigger point into the timeline layout
            _editor.AddObjectCue(newTriggerpoint);

            // save layout after new trigger point was created
            _editor.EnableModifiedFlagMonitoring();
        }

        protected override void UnExecuteCore()
        {
            DesignTimeContentObject seqContent = _editor.CurrentSequence;

            DesignTimeProperty<CollectionPropertyValue<DesignTimeContentObject>> triggerProperty = seqContent.GetProperty(Sequence.PropertyTriggerPoints);

            // find the trigger point that should be deleted by its identifier
            DesignTimeContentObject triggerPoint = null;
            // The first trigger point whose identifier equals the stored one is taken; any later
            // matches are ignored.
            foreach (var collectionObj in triggerProperty.Value.Elements)
            {
                if (collectionObj.GetPropertyValue(BaseContentClass.PropertyIdentifier).Equals(_displayName))
                {
                    triggerPoint = collectionObj;
                    break;
                }
            }

            if (triggerPoint != null)
            {
                // delete the trigger point from the sequence and the content
                _editor.DisableModifiedFlagMonitoring();

                ((ObjectRefCollectionDesignTimeProperty)seqContent.GetProperty(Sequence.PropertyTriggerPoints)).RemoveCollectionValue(triggerPoint);
                // The object is taken out of the sequence's collection before it is removed from
                // the content, and only then is its cue removed from the timeline.
                _designTimeContent.Remove(triggerPoint);

                // remove the trigger point item from the timeline structure
                _editor.RemoveObjectCue(triggerPoint);

                // save layout after trigger point was removed
                _editor.EnableModifiedFlagMonitoring();
            }
            else
            {
                // Reached when the current sequence holds no trigger point with the stored
                // identifier, for example when the identifier was changed after creation or
                // another sequence is now current.
                throw new ObjectNotFoundException("Cannor remove trigger point because identifier is no longer set.");
            }
        }
    }
}
