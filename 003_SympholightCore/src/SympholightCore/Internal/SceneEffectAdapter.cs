/*
 * Rebuilds the element collection of a scene's content object for one element value type. Slots
 * mapped to an existing element keep its value, and all other slots get the adapter's active or
 * inactive value. It also checks whether the collection holds at least a given number of elements.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.Scenes;
using Torverex.Scripting.Compatibility;

namespace SympholightCore.Internal
{
    internal sealed class SceneEffectAdapter<TElement> : ISceneEffectAdapter
    {
        private readonly TElement activeValue;
        private readonly TElement inactiveValue;
        private readonly ContentObjectType effectType;

        public SceneEffectAdapter(ContentObjectType type, TElement active, TElement inactive)
        {
            effectType = type;
            activeValue = active;
            inactiveValue = inactive;
        }

        public ContentObjectType EffectType { get { return effectType; } }

        /// <summary>
        /// elementIndices and useActiveValue are read in parallel by position, and the new
        /// collection has one entry per index.
        /// </summary>
        public void RemapElements(DesignTimeContentObject contentObject, int[] elementIndices, bool[] useActiveValue)
        {
            var elements = new TElement[elementIndices.Length];
            var property = contentObject.FindPropertyByIdentifier(SceneEffectTypes.ElementsProperty);
            for (var i = 0; i < elementIndices.Length; i++)
            {
                // An index of -1 or one past the end counts as unmapped. For example, with three
                // existing elements, indices [2, -1] and flags [false, true], the result is [old
                // element 2, active value].
                if (elementIndices[i] != -1 && ((CollectionPropertyValue<TElement>)property.Value).Elements.Count > elementIndices[i])
                    elements[i] = ((CollectionPropertyValue<TElement>)property.Value).Elements[elementIndices[i]];
                else if (useActiveValue[i])
                    elements[i] = activeValue;
                else
                    elements[i] = inactiveValue;
            }
            ((CollectionDesignTimePropertyBase<TElement>)property).ReplaceCollection(elements);
        }

        public bool HasElementCount(DesignTimeContentObject contentObject, int count)
        {
            DesignTimeProperty property = contentObject.FindPropertyByIdentifier(SceneEffectTypes.ElementsProperty);
            // True when the collection has at least count elements, so extra elements still pass.
            return ((DesignTimeProperty<CollectionPropertyValue<TElement>>)(CollectionDesignTimePropertyBase<TElement>)property).Value.Elements.Count >= count;
        }
    }
}
