using Torverex.Content.Model;
using Sympholight.Internal;
using Sympholight.Timeline.Control;
using Sympholight.Timeline.Control.Model;
using SympholightCore.ContentModel;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// Base for timeline commands that remove an item and later re-create it, keeping a persistent
    /// backup of its content subtree.
    /// </summary>
    public abstract class BasicItemCommand : AbstractCommand
    {
        protected readonly DesignTimeContent _designTimeContent;
        protected readonly RuntimeContent _runtimeContent;
        protected readonly TimeLineEditor _editor;
        protected PersistentContentObject[] _persistentObjects;

        protected BasicItemCommand(TimeLineEditor editor, DesignTimeContent designTimeContent,
            RuntimeContent runtime, CommandManager.FocusDelegate focus) : base(focus)
        {
            _editor = editor;
            _designTimeContent = designTimeContent;
            _runtimeContent = runtime;
        }

        /// <summary>
        /// Adds the given root and its children recursively to the given list.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="effectTree"></param>
        protected static void AddSubTree(DesignTimeContentObject root, ref List<DesignTimeContentObject> effectTree)
        {
            // The contains check stops cycles and shared references from being added or walked
            // twice.
            if (root == null || effectTree.Contains(root))
            {
                return;
            }
            effectTree.Add(root);

            foreach (DesignTimeProperty prop in root.Properties)
            {
                if (prop is ObjectRefCollectionDesignTimeProperty refs)
                {
                    foreach (var content in refs.Value.Elements)
                    {
                        AddSubTree(content, ref effectTree);
                    }
                }
                else if (prop.Description is ObjectRefPropertyDescriptor)
                {
                    // A single object reference whose value is not a content object passes null
                    // and is ignored by the guard above.
                    AddSubTree(prop.Value as DesignTimeContentObject, ref effectTree);
                }
            }
        }

        /// <summary>
        /// Reads the definition of the given runtime content from the memory as persistent structure. If the runtime
        /// content already exists this is returned, else the actual content is created recursively from the backuped data.
        /// </summary>
        /// <param name="baseId"></param>
        /// <returns></returns>
        protected DesignTimeContentObject ReadPersistentContentItems(Guid baseId)
        {
            // If the content still exists it is reused; otherwise it is rebuilt from the backup
            // stored on removal.
            DesignTimeContentObject designTimeContentObject = _designTimeContent.Find(baseId);

            if (designTimeContentObject == null)
            {
                var reader = new PersistentModelReader(_designTimeContent, new List<ContentObjectType>(_runtimeContent.RegisteredTypes));
                if (_persistentObjects != null)
                {
                    foreach (PersistentContentObject persistentContent in _persistentObjects)
                    {
                        // The reader's returned object is released at once; the content stays
                        // reachable through the design-time content and is found again below.
                        reader.ReadContentObject(persistentContent, out var content, false);
                        content?.Release();
                    }
                    // References between the restored objects are resolved only after all of them
                    // are read, since they can point at each other in any order.
                    reader.ResolvePendingProperties();
                }
                designTimeContentObject = _designTimeContent.Find(baseId);
            }
            // The caller receives an extra reference and must release it.
            designTimeContentObject?.AddReference();
            return designTimeContentObject;
        }

        /// <summary>
        /// Removes an OpRef from the timeline.
        /// </summary>
        /// <param name="trackId">The guid of the track to remove the opRef from.</param>
        /// <param name="itemId">The id of the operation reference to remove.</param>
        /// <param name="persistentItem">The persistentOp to add to the Content.</param>
        protected void RemoveItemFromTimeline(Guid trackId, Guid itemId, ref PersistentTimelineLayoutItem persistentItem)
        {
            TimelineLayoutTrack track = _editor.FindTreeItemFromTimeline(trackId) as TimelineLayoutTrack;
            TimelineLayoutItem item = _editor.FindTreeItemFromTimeline(itemId) as TimelineLayoutItem;
            if (item != null && track != null)
            {
                //if this is a LayeredEffect, set the background as actual Effect and not as Sequence with Background only
                if (item.Content != null && item.Content.Type.ContentClass.IsKindOf(LayeredEffect.Class))
                {
                    DesignTimeContentObject background = item.Content
                        .FindPropertyByIdentifier(LayeredEffect.PropertyNameBackground).Value as
                        DesignTimeContentObject;
                    if (background != null)
                    {
                        // Release the old content and add a reference to the background so
                        // reference counts stay balanced.
                        item.Content.Release();
                        item.Content = background;
                        background.AddReference();
                    }
                }
                // An empty persistent ID means the item has no backup to keep, so it is removed
                // from the view model only.
                if (persistentItem.ID.Equals(Guid.Empty))
                {
                    _editor.RemoveEffectFromTracksById(itemId, track);
                }
                else
                {
                    // The item values and its content subtree are saved first, because removing
                    // the model may let cleanup drop the content.
                    PersistentTimelineLayoutModelWriter.SaveLayout(item, persistentItem);
                    StorePersistentContentItems(item.ContentID);
                    _editor.RemoveEffectFromTracksById(item, track);
                }
            }
            // Cleanup runs after every removal, even when the track or item was not found.
            _designTimeContent.Cleanup();
            _runtimeContent.Cleanup();
            _editor.UpdateCurrentSelectedItems(new List<object> { _editor.CurrentSequence });
            _editor.UpdateScrollRange();
            _editor.CleanUpTempItems();
        }

        /// <summary>
        /// Insert an operation reference to the timeline.
        /// </summary>
        /// <param name="trackId">The guid of the track to add the operation reference to.</param>
        /// <param name="persistentItem">The persistentOp to add to the Content.</param>
        protected void AddItemToTimeline(Guid trackId, PersistentTimelineLayoutItem persistentItem)
        {
            TimelineLayoutTrack track = _editor.FindTreeItemFromTimeline(trackId) as TimelineLayoutTrack;
            if (track != null && persistentItem != null)
            {
                // The content must exist before the layout item is created from it; the temporary
                // reference is released once the item holds its own.
                var op = ReadPersistentContentItems(persistentItem.ContentID);
                TimelineLayoutItem layout = _editor.LayoutMap.Persistent2LayoutObject(persistentItem, _designTimeContent, _editor);
                op?.Release();
                _editor.AddGroupToTimeline(layout, track);
                _editor.UpdateScrollRange();
                layout.UpdatePropertyValuesFromContent();
            }
        }

        private void StorePersistentContentItems(Guid contentId)
        {
            var content = _designTimeContent.Find(contentId);
            var subTree = new List<DesignTimeContentObject>();
            AddSubTree(content, ref subTree);
            //sets a list of persistent objects
            if (content != null)
            {
                // The backup is replaced only when the content exists; otherwise any earlier
                // backup is kept.
                _persistentObjects = new PersistentContentObject[subTree.Count];
                for (int i = 0; i < subTree.Count; ++i)
                {
                    _persistentObjects[i] = PersistentModelWriter.GetPersistentObject(subTree[i]);
                }
            }
        }
    }
}
