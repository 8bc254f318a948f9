using System;
using System.Collections.Generic;

namespace Sympholight.Wave3D.LayoutLayers
{
    /// <summary>
    /// A layer is also an ILayoutLayerElement, so sublayers nest and carry their own ID, lock and
    /// visibility. The Add overloads bind by static type: a layer held in an ILayoutLayerElement
    /// variable goes to the element overload, not the sublayer one.
    /// </summary>
    public interface ILayoutLayer : ILayoutLayerElement
    {
        /// <summary>
        /// Gets all the layout layers.
        /// </summary>
        IReadOnlyList<ILayoutLayerElement> Elements { get; }

        /// <summary>
        /// Gets all the sublayers. Every sub-layer can have sublayers also.
        /// </summary>
        IReadOnlyList<ILayoutLayer> Sublayers { get; }

        /// <summary>
        /// Gets the layer element ID.
        /// </summary>
        /// <param name="guid">GUID of the specific element.</param>
        /// <returns>The layout element, when founded, else <see langword="null"/>.</returns>
        ILayoutLayerElement GetElement(Guid guid);

        /// <summary>
        /// Gets a list of all the GUIDs of the current elements and sublayers.
        /// </summary>
        /// <returns>List of all the GUIDs.</returns>
        Guid[] GetGuids();

        /// <summary>
        /// Adds a layer element to this layout layer.
        /// </summary>
        /// <param name="element">A new layer element.</param>
        void Add(ILayoutLayerElement element);

        /// <summary>
        /// Adds a new layer to this layoutLayer.
        /// </summary>
        /// <param name="sublayer">A new sub-layer element.</param>
        void Add(ILayoutLayer sublayer);

        /// <summary>
        /// Removes an element.
        /// </summary>
        /// <param name="guid">The GUID of the element which should be removed.</param>
        void Remove(Guid guid);

        /// <summary>
        /// Clears the layout - removes all elements.
        /// </summary>
        void Clear();
    }
}
