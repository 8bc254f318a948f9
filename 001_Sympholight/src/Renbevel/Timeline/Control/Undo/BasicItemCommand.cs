/*
 * Base for undoable commands that snapshot a design-time content object and every object it
 * references, so that the object can be rebuilt after removal. SavePersistentContentItems gathers
 * the tree with AddSubTree and writes each node into _persistentObjects. ReadPersistenContentItems
 * looks the object up again and, only if it is gone, reads the snapshot back before adding a
 * reference for the caller. Saving must therefore happen while the object still exists.
 */
using Renbevel.Undo;
using RenbevelCore.ContentModel;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using System;
using System.Collections.Generic;

namespace Renbevel.Timeline.Control.Undo
{
    public abstract class BasicItemCommand : AbstractCommand
    {
        protected PersistentContentObject[] _persistentObjects;
        protected readonly DesignTimeContent _designTimeContent;
        protected readonly RuntimeContent _runtimeContent;

        protected BasicItemCommand(DesignTimeContent designTimeContent, RuntimeContent runtime, CommandManager.FocusDelegate focus) : base(focus)
        {
            _designTimeContent = designTimeContent;
            _runtimeContent = runtime;
        }

        /// <summary>
        /// If the id is not found, nothing is written and _persistentObjects keeps its earlier
        /// value, which is null if nothing was ever saved. The array follows the visit order of
        /// AddSubTree, with the root first.
        /// </summary>
        protected void SavePersistentContentItems(Guid id)
        {
            DesignTimeContentObject effectDescription = _designTimeContent.Find(id);
            var effectTree = new List<DesignTimeContentObject>();

            AddSubTree(effectDescription, ref effectTree);

            var persistentModelWriter = new RenbevelCore.ContentModel.PersistentModelWriter(_designTimeContent);

            if (effectDescription != null)
            {
                _persistentObjects = new PersistentContentObject[effectTree.Count];

                for (int i = 0; i < effectTree.Count; i++)
                {
                    _persistentObjects[i] = persistentModelWriter.GetPersistentObject(effectTree[i]);
                }
            }
        }

        /// <summary>
        /// Walks depth first and adds each node before its children. The Contains check stops
        /// cycles and skips objects that are referenced twice. For example, A referencing B and C,
        /// with B also referencing C, yields [A, B, C].
        /// </summary>
        protected static void AddSubTree(DesignTimeContentObject root, ref List<DesignTimeContentObject> effectTree)
        {
            if (root == null || effectTree.Contains(root))
            {
                return;
            }

            effectTree.Add(root);

            foreach (var propertyDescription in root.Properties)
            {
                if (propertyDescription is ObjectRefCollectionDesignTimeProperty)
                {
                    foreach (DesignTimeContentObject layer in ((ObjectRefCollectionDesignTimeProperty)propertyDescription).Value.Elements)
                    {
                        AddSubTree(layer, ref effectTree);
                    }
                }
                else if (propertyDescription.Description is ObjectRefPropertyDescriptor)
                {
                    // Non-content values become null through the as-cast, and the null check above
                    // ignores them.
                    AddSubTree(propertyDescription.Value as DesignTimeContentObject, ref effectTree);
                }
            }
        }

        protected DesignTimeContentObject ReadPersistenContentItems(Guid baseId)
        {
            DesignTimeContentObject result = _designTimeContent.Find(baseId);

            var persistentModelReader = new RenbevelCore.ContentModel.PersistentModelReader(_designTimeContent, new List<ContentObjectType>(_runtimeContent.RegisteredTypes));

            // An object that still exists is reused as it is, and only a missing one is rebuilt
            // from the snapshot.
            if (result == null)
            {
                if (_persistentObjects != null)
                {
                    foreach (PersistentContentObject p in _persistentObjects)
                    {
                        persistentModelReader.ReadContentObject(p, out result);
                        // Each object read is released at once. The object returned to the caller
                        // gets its reference from AddReference below.
                        result.Release();
                    }

                    // Runs after every snapshot object has been read, so references among them can
                    // be linked.
                    persistentModelReader.ResolvePendingProperties();
                }

                result = _designTimeContent.Find(baseId);
            }

            result.AddReference();

            return result;
        }
    }
}
