/*
 * Moves a sequence to a new 1-based position inside its current mutex group, and on undo back to
 * the old position, through the same routine. The clone editor pairs the clone object found by
 * Guid with the group member to move and the object whose exclusion id names the group; that group
 * is looked up in the original content. The group's collection is rebuilt with the member at the
 * clamped slot, all members are renumbered, and the clone gets the final position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Content.Model;
using Sympholight.Timeline.Control;

namespace Sympholight.Commands.Content
{
    public class ChangePositionInMutexGroupCommand : AbstractCommand
    {
        private readonly TimelineCloneEditor _cloneEditor;
        private readonly DesignTimeContent _originalContent;
        private readonly DesignTimeContent _cloneContent;
        private readonly Guid _guid;
        private readonly int _oldValue;
        private readonly int _newValue;

        public ChangePositionInMutexGroupCommand(TimelineCloneEditor cloneEditor, Guid guid, int oldValue, int newValue, CommandManager.FocusDelegate focus) : base(focus)
        {
            _cloneEditor = cloneEditor;
            _originalContent = _cloneEditor.OriginalContent;
            _cloneContent = _cloneEditor.CloneContent;
            _guid = guid;
            _oldValue = oldValue;
            _newValue = newValue; 
        }

        protected override void ExecuteCore()
        {
            ChangePosInMutexGroup(_newValue);
        }

        private void ChangePosInMutexGroup(int posValue)
        {
            var cloneContentObj = _cloneContent.GetObjectById(_guid);
            if (cloneContentObj != null)
            {
                var elemsInMutexGroup = _cloneEditor.FindCloneFromOriginal(cloneContentObj);

                // If no group has that id, the command leaves everything unchanged.
                var origMutexGroup = GetOriginalMutexGroup(elemsInMutexGroup.Item2);
                if (origMutexGroup != null)
                {
                    var seqItems = origMutexGroup.GetPropertyValue(MutexGroup.PropertySequences);
                    // Converts to a 0-based slot and removes the member first, so the slot is
                    // clamped against the group without it: in a group of 4, a request of 9
                    // becomes 8, is clamped to 3 and appends the member, giving position 4.
                    posValue = posValue - 1;
                    seqItems = seqItems.Remove(elemsInMutexGroup.Item1);
                    if (posValue > seqItems.Elements.Count)
                    {
                        posValue = seqItems.Elements.Count;
                    }
                    else if (posValue < 0)
                    {
                        posValue = 0;
                    }
                    seqItems = seqItems.Insert(posValue, elemsInMutexGroup.Item1);
                    // Remove and Insert results are reassigned, so the final collection must be
                    // written back to the group property.
                    origMutexGroup.SetPropertyValue(MutexGroup.PropertySequences, seqItems);
                    SetPosInMutexGroup(origMutexGroup);
                    // Uses the clamped slot, so the clone matches the group even when the
                    // requested value was out of range.
                    cloneContentObj.SetPropertyValue(Sequence.PropertyMutexPosition, posValue + 1);
                }
            }
        }

        protected override void UnExecuteCore()
        {
            ChangePosInMutexGroup(_oldValue);
        }

        private DesignTimeContentObject GetOriginalMutexGroup(DesignTimeContentObject cloneElemInGroup)
        {
            var allMutexGroup = _originalContent.GetElementsByClass(MutexGroup.Class);
            var mutexGroupId = cloneElemInGroup.GetPropertyValue(Sequence.PropertyExcludeCollection);
            foreach (var mutexGroup in allMutexGroup)
            {
                if (mutexGroup.GetPropertyValue(MutexGroup.PropertyDescriptorMutexId) == mutexGroupId)
                {
                    return mutexGroup;
                }
            }

            return null;
        }

        private static void SetPosInMutexGroup(DesignTimeContentObject mutexObj)
        {
            var collectionPropertyValue = mutexObj.GetPropertyValue(MutexGroup.PropertySequences);
            for (var pos = 0; pos < collectionPropertyValue.Count(); pos++)
            {
                collectionPropertyValue.Elements[pos]
                    .SetPropertyValue(Sequence.PropertyMutexPosition, pos + 1);
            }
        }
    }
}
