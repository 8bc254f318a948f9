using System.Collections.Generic;
using System.Linq;
using Torverex.Content.Model.Animation;
using Torverex.Content.Model.Scenes;

namespace Torverex.Content.Model.Sequencer
{
    /// <summary>
    /// Copies of content objects for the places of a sequence they are dropped on.
    /// </summary>
    public static class SequenceUtils
    {
        /// <summary>
        /// Copies the object, with the objects it refers to, in its content; see
        /// <see cref="CreateObjectWithUniqueIdentifier(DesignTimeContentObject, ContentClass, List{DesignTimeContentObject})"/>.
        /// </summary>
        public static DesignTimeContentObject CreateObjectWithUniqueIdentifier(DesignTimeContentObject source)
        {
            return CreateObjectWithUniqueIdentifier(source, source.Type.ContentClass, null);
        }

        public static DesignTimeContentObject CreateObjectWithUniqueIdentifier(DesignTimeContentObject source, ContentClass contentClass)
        {
            return CreateObjectWithUniqueIdentifier(source, contentClass, null);
        }

        /// <summary>
        /// A copy for a place that takes objects of <paramref name="contentClass"/>: of the object
        /// itself, else of the effect of that class it holds (a layer's or an item's effect); null
        /// if it is neither. The copy brings copies of the objects it refers to (scenes stay
        /// shared), each under a new ID and a free identifier made from its original's. An
        /// object's animations of the effect it leaves behind are copied onto the copy and put in
        /// <paramref name="animatedObjects"/>. The caller holds a reference to the copy.
        /// </summary>
        public static DesignTimeContentObject CreateObjectWithUniqueIdentifier(DesignTimeContentObject source, ContentClass contentClass, List<DesignTimeContentObject> animatedObjects)
        {
            DesignTimeContentObject copied = source.Type.ContentClass.IsKindOf(contentClass) ? source : source.GetNestedEffect(contentClass);
            if (copied == null)
            {
                return null;
            }

            HashSet<DesignTimeContentObject> reachable = copied.GetReachableObjects();
            var originals = new List<DesignTimeContentObject> { copied };
            if (copied != source && animatedObjects != null && source.Type.ContentClass.IsKindOf(PropertyAnimator.Class))
            {
                originals.AddRange(source.GetPropertyValue(PropertyAnimator.PropertyAnimations)
                    .Where(animation => reachable.Contains(animation.GetPropertyValue(PropertyKeyframing.PropertyTarget))));
            }

            DesignTimeContent content = source.Owner;
            var scenes = reachable.Where(o => o.Type.ContentClass.IsKindOf(ContentScene.Class)).ToDictionary(o => o.ID, o => o.ID);
            List<DesignTimeContentObject> copies = content.CreateDeepClones(originals, out var originalToCopy, scenes);
            foreach (var pair in originalToCopy.Where(p => p.Key != p.Value))
            {
                string identifier = pair.Key.GetPropertyValue(BaseContentClass.PropertyIdentifier);
                if (!string.IsNullOrEmpty(identifier))
                {
                    pair.Value.SetPropertyValue(BaseContentClass.PropertyIdentifier, content.GetUniqueId(pair.Value, identifier));
                }
            }

            animatedObjects?.AddRange(copies.Skip(1));
            copies[0].AddReference();
            return copies[0];
        }
    }
}
