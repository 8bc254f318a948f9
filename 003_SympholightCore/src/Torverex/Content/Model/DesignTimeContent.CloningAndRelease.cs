using System;
using System.Collections.Generic;
using System.Linq;

namespace Torverex.Content.Model
{
    public partial class DesignTimeContent
    {
        /// <summary>
        /// Removes an object of this content at once, whatever its references; false if the
        /// content doesn't hold it.
        /// </summary>
        public bool TryRemove(DesignTimeContentObject contentObject)
        {
            if (contentObject == null || Find(contentObject.ID) != contentObject)
            {
                return false;
            }
            Remove(contentObject);
            return true;
        }

        /// <summary>
        /// Clones <paramref name="source"/> and the objects it refers to, directly or through
        /// others, into this content. A clone takes the ID <paramref name="idMap"/> gives for its
        /// original, or a new one; where this content already holds an object of the mapped ID,
        /// that object stands in for the clone. <paramref name="idNameMap"/> gives identifiers
        /// for the clones of some originals. <paramref name="originalToClone"/> holds each
        /// original and what stands for it in this content.
        /// </summary>
        public DesignTimeContentObject CreateDeepClone(DesignTimeContentObject source,
            out Dictionary<DesignTimeContentObject, DesignTimeContentObject> originalToClone,
            Dictionary<Guid, Guid> idMap = null, Dictionary<Guid, string> idNameMap = null)
        {
            originalToClone = new Dictionary<DesignTimeContentObject, DesignTimeContentObject>();
            return CloneObject(source, originalToClone, idMap, idNameMap);
        }

        /// <summary>
        /// Clones each of <paramref name="sources"/> as <see cref="CreateDeepClone"/> does, with one
        /// map for all, so an object several of them refer to is cloned once; returns the clones
        /// of <paramref name="sources"/> in their order.
        /// </summary>
        public List<DesignTimeContentObject> CreateDeepClones(IEnumerable<DesignTimeContentObject> sources,
            out Dictionary<DesignTimeContentObject, DesignTimeContentObject> originalToClone,
            IDictionary<Guid, Guid> idMap = null, Dictionary<Guid, string> idNameMap = null)
        {
            var map = new Dictionary<DesignTimeContentObject, DesignTimeContentObject>();
            originalToClone = map;
            return sources.Select(source => CloneObject(source, map, idMap, idNameMap)).ToList();
        }

        /// <summary>
        /// Raised when an object is offered for removal, before it is checked for references, so
        /// that blocks holding it let it go.
        /// </summary>
        public event EventHandler<Torverex.Contracts.Internal.Common.ValueEventArgs<DesignTimeContentObject>> ReleaseSuggested;

        /// <summary>
        /// Offers an object of this content for removal: the next <see cref="Cleanup"/> removes it,
        /// unless something holds a reference to it or an object of this content refers to it.
        /// </summary>
        public void SuggestReleaseObject(DesignTimeContentObject contentObject)
        {
            if (contentObject != null && Find(contentObject.ID) == contentObject)
            {
                ReleaseSuggested?.Invoke(this, new Torverex.Contracts.Internal.Common.ValueEventArgs<DesignTimeContentObject>(contentObject));
                contentObject.IsReleased = !contentObject.HasExternalReferences && GetFirstParentObject(contentObject) == null;
            }
        }

        private DesignTimeContentObject CloneObject(DesignTimeContentObject original,
            Dictionary<DesignTimeContentObject, DesignTimeContentObject> originalToClone,
            IDictionary<Guid, Guid> idMap, Dictionary<Guid, string> idNameMap)
        {
            if (original == null)
            {
                return null;
            }
            DesignTimeContentObject clone;
            if (originalToClone.TryGetValue(original, out clone))
            {
                return clone;
            }

            Guid id;
            if (idMap != null && idMap.TryGetValue(original.ID, out id))
            {
                clone = Find(id);
                if (clone != null)
                {
                    originalToClone.Add(original, clone);
                    return clone;
                }
            }
            else
            {
                id = Guid.NewGuid();
            }

            clone = AddObject(original.Type, id, false);
            // The clone is known before its values are copied, so objects referring back to it
            // get the clone and not a second copy.
            originalToClone.Add(original, clone);
            for (int i = 0; i < original.Properties.Count; i++)
            {
                object value = original.Properties[i].Value;
                var reference = value as DesignTimeContentObject;
                var references = value as CollectionPropertyValue<DesignTimeContentObject>;
                if (reference != null)
                {
                    value = CloneObject(reference, originalToClone, idMap, idNameMap);
                }
                else if (references != null)
                {
                    value = new CollectionPropertyValue<DesignTimeContentObject>(references.Select(r => CloneObject(r, originalToClone, idMap, idNameMap)).ToList());
                }
                clone.Properties[i].Value = value;
            }

            string identifier;
            if (idNameMap != null && idNameMap.TryGetValue(original.ID, out identifier))
            {
                clone.SetPropertyValue(BaseContentClass.PropertyIdentifier, identifier);
            }
            return clone;
        }
    }
}
