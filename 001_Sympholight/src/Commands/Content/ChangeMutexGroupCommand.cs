/*
 * Moves a sequence from one mutex group to another as an undoable command, where a group id of
 * zero or less means no group. The sequence is found by Guid in the clone content, and its
 * counterpart in the original content by the clone's identifier property; group membership lives
 * in the original content, while the clone mirrors the group id and the 1-based position. Execute
 * removes the sequence from the old group, adds it to the end of the new one and records the old
 * position; undo removes it from the new group and reinserts it at that position, so undo relies
 * on a prior execute.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torverex.Content.Model;

namespace Sympholight.Commands.Content
{
    public class ChangeMutexGroupCommand : AbstractCommand
    {
        private readonly DesignTimeContent _originalContent;
        private readonly DesignTimeContent _cloneContent;
        private readonly Guid _guid;
        private readonly int _oldValue;
        private readonly int _newValue;
        /// <summary>
        /// Old 1-based position, captured in ExecuteCore and used by UnExecuteCore to put the
        /// sequence back where it was.
        /// </summary>
        private int _oldPosInMutexGroup;

        public ChangeMutexGroupCommand(DesignTimeContent originalContent, DesignTimeContent cloneContent, Guid guid, int oldValue, int newValue, CommandManager.FocusDelegate focus) : base(focus)
        {
            _originalContent = originalContent;
            _cloneContent = cloneContent;
            _guid = guid;
            _oldValue = oldValue;
            _newValue = newValue;
        }
        /// <summary>
        /// Shared by all instances: maps a mutex id to the Guid given to a group created on demand,
        /// so recreating the group for the same id reuses its Guid.
        /// </summary>
        private static readonly Dictionary<int, Guid> FakeIdDictionary = new Dictionary<int, Guid>();

        protected override void ExecuteCore()
        {
            var cloneContentObj = _cloneContent.GetObjectById(_guid);
            if (cloneContentObj != null)
            {
                var originalContentObj = _originalContent.GetObjectByIdentifier(cloneContentObj.GetPropertyValue(BaseContentClass.PropertyIdentifier));
                var mutexGroups = _originalContent.GetElementsByClass(MutexGroup.Class);
                // Read the position before removal from the original, which is renumbered with its group.
                if (_oldValue > 0)
                {
                    _oldPosInMutexGroup = originalContentObj.GetPropertyValue(Sequence.PropertyMutexPosition);
                    var oldMutex = GetMutexGroupObjById(_oldValue, mutexGroups);
                    RemoveSeqFromMutexGroup(originalContentObj, cloneContentObj, oldMutex);
                }

                if (_newValue > 0)
                {
                    var newMutex = GetMutexGroupObjById(_newValue, mutexGroups);
                    AddSeqToMutexGroup(originalContentObj, cloneContentObj, newMutex);
                }

                // The clone takes the new group id whatever the branches above did.
                cloneContentObj.SetPropertyValue(Sequence.PropertyExcludeCollection, _newValue);
            }
        }

        protected override void UnExecuteCore()
        {
            var cloneContentObj = _cloneContent.GetObjectById(_guid);
            if (cloneContentObj != null)
            {
                var originalContentObj = _originalContent.GetObjectByIdentifier(cloneContentObj.GetPropertyValue(BaseContentClass.PropertyIdentifier));
                var mutexGroups = _originalContent.GetElementsByClass(MutexGroup.Class);
                if (_newValue > 0)
                {
                    var newMutex = GetMutexGroupObjById(_newValue, mutexGroups);
                    RemoveSeqFromMutexGroup(originalContentObj, cloneContentObj, newMutex);
                }
                if (_oldValue > 0)
                {
                    var oldMutex = GetMutexGroupObjById(_oldValue, mutexGroups);
                    InserSeqToMuetxGroup(originalContentObj, oldMutex, _oldPosInMutexGroup);
                    // The clone position is restored here because the renumbering only writes to
                    // the original objects held in the group.
                    cloneContentObj.SetPropertyValue(Sequence.PropertyMutexPosition, _oldPosInMutexGroup);
                }
                cloneContentObj.SetPropertyValue(Sequence.PropertyExcludeCollection, _oldValue);
            }
        }

        private void AddSeqToMutexGroup(DesignTimeContentObject originalContentObj, DesignTimeContentObject cloneContentObj,
            DesignTimeContentObject mutexDesignTimeContentObject)
        {
            // The new member goes last: with 2 sequences in the group it gets position 3 on both
            // original and clone, and existing positions need no renumbering.
            var objectElements = (ObjectRefCollectionDesignTimeProperty)mutexDesignTimeContentObject.GetProperty(MutexGroup.PropertySequences);
            originalContentObj.SetPropertyValue(Sequence.PropertyMutexPosition,
                objectElements.Value.Count() + 1);
            cloneContentObj.SetPropertyValue(Sequence.PropertyMutexPosition, objectElements.Value.Count() + 1);
            objectElements.AddCollectionValue(originalContentObj);
        }

        private void InserSeqToMuetxGroup(DesignTimeContentObject originalContentObj,
            DesignTimeContentObject mutexDesignTimeContentObject, int index)
        {
            var objectElements = (ObjectRefCollectionDesignTimeProperty)mutexDesignTimeContentObject.GetProperty(MutexGroup.PropertySequences);
            // The index is 1-based: position 2 inserts at collection index 1, after which every
            // member is renumbered.
            objectElements.InsertCollectionValue(index - 1, originalContentObj);
            SetPosValuesForMutexGroup(mutexDesignTimeContentObject);
        }

        /// <summary>
        /// Renumbers the group's members 1..n in collection order, writing the position onto each
        /// member object.
        /// </summary>
        private void SetPosValuesForMutexGroup(DesignTimeContentObject mutexObj)
        {
            var collectionPropertyValue = mutexObj.GetPropertyValue(MutexGroup.PropertySequences);
            for (var pos = 0; pos < collectionPropertyValue.Count(); pos++)
            {
                collectionPropertyValue.Elements[pos]
                    .SetPropertyValue(Sequence.PropertyMutexPosition, pos + 1);
            }
        }

        private void RemoveSeqFromMutexGroup(DesignTimeContentObject originalContentObj, DesignTimeContentObject cloneContentObj,
            DesignTimeContentObject mutexDesignTimeContentObject)
        {
            var objectElements = (ObjectRefCollectionDesignTimeProperty)mutexDesignTimeContentObject.GetProperty(MutexGroup.PropertySequences);
            objectElements.RemoveCollectionValue(originalContentObj);
            // Position 0 on the clone marks it as outside the group; the remaining members are
            // renumbered so their positions stay contiguous.
            cloneContentObj.SetPropertyValue(Sequence.PropertyMutexPosition, 0);
            SetPosValuesForMutexGroup(mutexDesignTimeContentObject);
        }

        /// <summary>
        /// Returns the group object whose mutex id matches; if none exists, it creates one in the
        /// original content with a Guid that is stable per id and the display name MutexGroup plus
        /// the id, e.g. id 3 gives MutexGroup3.
        /// </summary>
        private DesignTimeContentObject GetMutexGroupObjById(int mutexGroupId,
            ReadOnlyCollection<DesignTimeContentObject> allMutexGroups)
        {
            foreach (var obj in allMutexGroups)
            {
                if (obj.GetPropertyValue(MutexGroup.PropertyDescriptorMutexId) == mutexGroupId)
                {
                    return obj;
                }
            }

            Guid fakeId;
            if (!FakeIdDictionary.TryGetValue(mutexGroupId, out fakeId))
            {
                fakeId = Guid.NewGuid();
                FakeIdDictionary[mutexGroupId] = fakeId;
            }

            var newMutexGroup = _originalContent.CreateObject(MutexGroup.Type, fakeId);
            newMutexGroup.SetPropertyValue(MutexGroup.PropertyDescriptorMutexId, mutexGroupId);
            newMutexGroup.SetPropertyValue(BaseContentClass.PropertyDisplayName, "MutexGroup" + mutexGroupId);
            return newMutexGroup;
        }
    }
}
