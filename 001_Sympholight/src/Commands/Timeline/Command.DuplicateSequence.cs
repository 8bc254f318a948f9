/*
 * Duplicates a sequence, with every object cloned along with it, under a new ID, identifier and
 * display name, and can undo and redo that. The first execute deep-clones the original, renames
 * the clones' identifiers, copies the original's layout item and records the IDs of all new
 * objects. The first undo saves every new object and the new layout item in persistent form, then
 * releases and removes the sequence. Redo rebuilds the objects and the layout item from those
 * saved copies rather than cloning again. After a first execute or a redo, the sequence is
 * appended to a mutex group when its value matches one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Content.Model;
using Torverex.Content.Model.Scenes;
using Sympholight.Timeline.Control.Model;
using SympholightCore.Arrangement;
using SympholightCore.ContentModel;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// Duplicate Target Sequence
    /// </summary>
    public class DuplicateSequenceCommand : AbstractCommand
    {
        /// <summary>
        /// Reference to DesignTimeContent of the duplication target.
        /// </summary>
        private readonly DesignTimeContent _designTimeContentModel;

        private readonly Sympholight.Timeline.Control.TimeLineEditor _editor;
        private readonly SceneModel _sceneModel;
        private readonly Guid _originalSequenceId;
        private readonly Guid _newSequenceId;
        private readonly string _name;
        private readonly string _identifier;

        /// <summary>
        /// Filled only by DuplicateResource, so the first execute has to run before any undo.
        /// </summary>
        private List<Guid> _newObjectIds;
        /// <summary>
        /// A set of the cloned objects' types seen at undo, passed to the reader on redo.
        /// </summary>
        private readonly HashSet<ContentObjectType> _originalSceneTypes = new HashSet<ContentObjectType>();
        /// <summary>
        /// Stays null until the first undo; once set, ExecuteCore rebuilds from it instead of
        /// cloning.
        /// </summary>
        private List<PersistentContentObject> _newContent;

        /// <summary>
        /// The new sequence's layout item, saved at the first undo if it had one, and read back on
        /// redo.
        /// </summary>
        private PersistentTimelineLayoutItem _persistentNewLayoutItem;

        public DuplicateSequenceCommand(DesignTimeContent designTimeContentModel, Guid newSequenceId, 
            string name, string identifier, Guid originalSequenceId, Sympholight.Timeline.Control.TimeLineEditor editor, 
            SceneModel sceneModel, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            if (designTimeContentModel == null)
            {
                throw new ArgumentNullException("designTimeContent");
            }

            _designTimeContentModel = designTimeContentModel;
            _editor = editor;
            _sceneModel = sceneModel;
            _originalSequenceId = originalSequenceId;
            _newSequenceId = newSequenceId;
            _name = name;
            _identifier = identifier;
        }

        protected override void ExecuteCore()
        {
            DesignTimeContentObject newSequence = null;

            if (_newContent == null)
            {
                newSequence = DuplicateResource();
            }
            else
            {
                // Among the restored objects, only the one whose class is a kind of Sequence is
                // kept as newSequence; Release is called once on each other object that was read.
                var reader = new PersistentModelReader(_designTimeContentModel, new List<ContentObjectType>(_originalSceneTypes));
                foreach (var persistentObject in _newContent)
                {
                    if (reader.ReadContentObject(persistentObject, out var contentObject))
                    {
                        if (contentObject.Type.ContentClass.IsKindOf(Sequence.Class))
                        {
                            newSequence = contentObject;
                        }
                        else
                        {
                            contentObject.Release();
                        }
                    }
                }
                // Called only after all saved objects have been read.
                reader.ResolvePendingProperties();

                // also restore the layout item of the duplicated sequence
                if (_persistentNewLayoutItem != null &&
                    A.PersistentTimelineLayoutModelReader.ReadItem(_persistentNewLayoutItem, _designTimeContentModel, _editor, null, out var layoutItem))
                {
                    // The layout dictionary is keyed by the content ID, so the restored item takes
                    // the place of any existing entry for that sequence.
                    _editor.Model.LayoutDict[layoutItem.ContentID] = layoutItem;
                }
            }

            if (newSequence != null)
            {
                // get priority
                var priority = newSequence.GetPropertyValue(Sequence.PropertyExcludeCollection);
                var mutexGroupObject = GetMutexGroup(priority);

                if (mutexGroupObject != null)
                {
                    AppendSequenceToMutexGroup(newSequence, mutexGroupObject);
                }
            }
        }

        protected override void UnExecuteCore()
        {
            // If the duplicate no longer exists, undo does nothing and no persistent copy is
            // taken.
            var newSequence = _designTimeContentModel.Find(_newSequenceId);
            if (newSequence == null)
            {
                return;
            }

            // Only objects that can still be found are kept and have their types recorded; missing
            // IDs are skipped.
            var originalSceneObjects = new List<DesignTimeContentObject>(_newObjectIds.Count);
            foreach (var newObjectId in _newObjectIds)
            {
                var newObject = _designTimeContentModel.Find(newObjectId);
                if (newObject != null)
                {
                    originalSceneObjects.Add(newObject);
                    _originalSceneTypes.Add(newObject.Type);
                }
            }

            // we need to save to the first release otherwise we will copy released resources and the object won't be correct
            if (_newContent == null)
            {
                // The snapshot is taken on the first undo only; later undos keep that first
                // snapshot and never replace it.
                _newContent = new List<PersistentContentObject>(_newObjectIds.Count);
                foreach (var contentObject in originalSceneObjects)
                {
                    _newContent.Add(PersistentModelWriter.GetPersistentObject(contentObject));
                }

                // also save layout items for duplicated sequences
                if (_editor.Model.LayoutDict.TryGetValue(newSequence.ID, out var newLayoutItem))
                {
                    _persistentNewLayoutItem = new PersistentTimelineLayoutItem();
                    Sympholight.Timeline.Control.PersistentTimelineLayoutModelWriter.SaveLayout(newLayoutItem, _persistentNewLayoutItem);

                    _editor.Model.LayoutDict.Remove(newSequence.ID);
                }
            }

            _editor.Model.LayoutDict.Remove(newSequence.ID);

            // Order: the sequence is released and offered for release, the content is cleaned up,
            // and only then is the sequence removed from the content.
            newSequence.Release();
            newSequence.Owner.SuggestReleaseObject(newSequence);

            // only after #74663 can the cleanup be called -> because objects with references will now be kept in the list
            newSequence.Owner.Cleanup();

            _designTimeContentModel.Remove(newSequence);

            originalSceneObjects.Clear();
        }

        private DesignTimeContentObject DuplicateResource()
        {
            var originalSequence = _designTimeContentModel.Find(_originalSequenceId);
            var originalToNewObjectMap = new Dictionary<DesignTimeContentObject, DesignTimeContentObject>();

            // Seeds the clone's ID map so the original sequence maps to the requested new ID, and
            // the name map so it gets the requested identifier.
            var idMap = new Dictionary<Guid, Guid> { { _originalSequenceId, _newSequenceId } };
            var idNameMap = new Dictionary<Guid, string> { { _originalSequenceId, _identifier } };

            if (_sceneModel != null)
            {
                foreach (var scene in _sceneModel.Scenes)
                {
                    // Each scene of the scene model maps to its own ID, so CreateDeepClone is
                    // given those scene IDs unchanged.
                    idMap.Add(scene.ContentScene.ID, scene.ContentScene.ID);
                }
            }
    
            var newSequence = _designTimeContentModel.CreateDeepClone(originalSequence, out originalToNewObjectMap,
                idMap, idNameMap);

            // Set the display name of the duplicate
            newSequence.SetPropertyValue(BaseContentClass.PropertyDisplayName, _name);

            // Change identifiers for Cues and TriggerPoints:
            ChangeIdentifierForCues(newSequence.GetPropertyValue(Sequence.PropertyCues),
                  originalSequence.GetPropertyValue(BaseContentClass.PropertyIdentifier));
            // Cue and trigger-point identifiers contain the original sequence identifier, so these
            // two calls rewrite them before the loop below handles every other cloned object.
            ChangeIdentifierForTriggerPoints(newSequence,
                  originalSequence.GetPropertyValue(BaseContentClass.PropertyIdentifier));

            _newObjectIds = new List<Guid>();
            foreach (var newObject in originalToNewObjectMap.Values)
            {
                _newObjectIds.Add(newObject.ID);
                var identifier = newObject.GetPropertyValue(BaseContentClass.PropertyIdentifier);
                // All other clones with a non-empty identifier get a unique one derived from it;
                // the sequence, cues and trigger points are skipped because they were named above.
                if (!String.IsNullOrEmpty(identifier) && newObject != newSequence &&
                    !newObject.Type.ContentClass.IsKindOf(SequenceCue.Class) &&
                    !newObject.Type.ContentClass.IsKindOf(SequenceTriggerPoint.Class))
                {
                    newObject.SetPropertyValue(BaseContentClass.PropertyIdentifier,
                        _designTimeContentModel.GetUniqueId(newObject, identifier));
                }

                if (newObject.Type.ContentClass.IsKindOf(ContentScene.Class))
                {
                    newObject.AddReference(); // Keep the scenes alive until a Sequence Version is activated.
                }
            }

            // Copy layout data
            if (_editor.Model.LayoutDict.TryGetValue(_originalSequenceId, out var item))
            {
                var newItem = _editor.Model.GetLayoutItem(_originalSequenceId, originalToNewObjectMap);
                _editor.Model.AddLayoutToLayoutDict(newItem);
            }

            return newSequence;
        }

        /// <summary>
        /// Every occurrence of the original sequence identifier is replaced, e.g. with original
        /// "SeqA" and new "SeqB", "SeqA.Cue1" becomes "SeqB.Cue1". If another object already has
        /// the result, GetUniqueId makes a new identifier from it.
        /// </summary>
        private void ChangeIdentifierForCues(CollectionPropertyValue<DesignTimeContentObject> cues, string originalSequenceIdentifier)
        {
            foreach (var cue in cues)
            {
                var identifier = cue.GetPropertyValue(BaseContentClass.PropertyIdentifier);
                identifier = identifier.Replace(originalSequenceIdentifier, _identifier);
                if (_designTimeContentModel.GetObjectByIdentifier(identifier) != null)
                {
                    // Identifier already not unique - create a new one
                    identifier = _designTimeContentModel.GetUniqueId(cue, identifier);
                }
                cue.SetPropertyValue(BaseContentClass.PropertyIdentifier, identifier);
            }
        }

        /// <summary>
        /// Same renaming as for cues, applied to the new sequence's trigger points.
        /// </summary>
        private void ChangeIdentifierForTriggerPoints(DesignTimeContentObject sequence, string originalSequenceIdentifier)
        {
            foreach (var triggerPoint in sequence.GetPropertyValue(Sequence.PropertyTriggerPoints))
            {
                var identifier = triggerPoint.GetPropertyValue(BaseContentClass.PropertyIdentifier);
                identifier = identifier.Replace(originalSequenceIdentifier, _identifier);
                if (_designTimeContentModel.GetObjectByIdentifier(identifier) != null)
                {
                    // Identifier already not unique - create a new one
                    identifier = _designTimeContentModel.GetUniqueId(triggerPoint, identifier);
                }
                triggerPoint.SetPropertyValue(BaseContentClass.PropertyIdentifier, identifier);
            }
        }

        /// <summary>
        /// Returns the first mutex group whose mutex ID equals priority, or null for priority 0 or
        /// when no group matches.
        /// </summary>
        private DesignTimeContentObject GetMutexGroup(int priority)
        {
            // Mutex group id valid?
            if (priority != 0)
            {
                var mutexGroups = _designTimeContentModel.GetElementsByClass(MutexGroup.Class);
                foreach (var mutexGroup in mutexGroups)
                {
                    if(mutexGroup.GetPropertyValue(MutexGroup.PropertyDescriptorMutexId) == priority)
                    {
                        return mutexGroup;
                    }
                }
            }
            return null;
        }

        private static void AppendSequenceToMutexGroup(DesignTimeContentObject sequence, DesignTimeContentObject mutexGroup)
        {
            // Get number of sequences in the group
            var sequenceProp =
            (ObjectRefCollectionDesignTimeProperty)
                mutexGroup.GetProperty(MutexGroup.PropertySequences);

            // Positions start at 1: a group that already holds 3 sequences gives the new one
            // position 4, and it is then added as the fourth member.
            sequence.SetPropertyValue(Sequence.PropertyMutexPosition, sequenceProp.Value.Count() + 1);

            // Append Mutex to mutex group
            sequenceProp.AddCollectionValue(sequence);
        }
    }
}
