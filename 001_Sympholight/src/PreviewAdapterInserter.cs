using System.Collections.Generic;
using Torverex.Content.Model;

namespace Sympholight
{
    /// <summary>
    /// For the preview of one layer of a layered effect: the preview item plays the layer's render
    /// effect from the preview position, which lies the header length past the layer's start, so
    /// a copy of the layer (with its property animations) is added to the item, moved back by the
    /// header length. Reset removes the copies from the preview content again.
    /// </summary>
    internal sealed class PreviewAdapterInserter
    {
        private readonly DesignTimeContent _content;
        private readonly List<DesignTimeContentObject> _adapters = new List<DesignTimeContentObject>();

        public PreviewAdapterInserter(DesignTimeContent content)
        {
            _content = content;
        }

        /// <summary>
        /// Adds the copy of <paramref name="layer"/> to the animations of <paramref name="itemClone"/>,
        /// the preview's copy of <paramref name="sequenceItem"/>; an item without animations gets none.
        /// </summary>
        public void Insert(DesignTimeContentObject sequenceItem, DesignTimeContentObject itemClone, DesignTimeContentObject layer, long headerLength)
        {
            if (!(itemClone.FindPropertyByIdentifier(PropertyAnimator.PropertyAnimations.Identifier) is ObjectRefCollectionDesignTimeProperty animations))
            {
                return;
            }

            DesignTimeContentObject adapter = _content.CreateDeepClone(layer, out _, null, null);
            adapter.SetPropertyValue(EffectLayer.PropertyStart, -headerLength);
            animations.AddCollectionValue(adapter);
            _adapters.Add(adapter);
        }

        public void Reset()
        {
            foreach (DesignTimeContentObject adapter in _adapters)
            {
                _content.TryRemove(adapter);
            }

            _adapters.Clear();
        }
    }
}
