using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Arrangement;

namespace Sympholight.Wave3D.LayoutLayers
{
    /// <summary>
    /// A layer of the layout layer tree: holds elements and sublayers, which take it as parent, so
    /// its lock and visibility reach them as parental states.
    /// </summary>
    public abstract class LayoutLayer : LayoutLayerElement, ILayoutLayer
    {
        private readonly Guid id = Guid.NewGuid();
        private readonly List<ILayoutLayerElement> elements = new List<ILayoutLayerElement>();
        private readonly List<ILayoutLayer> sublayers = new List<ILayoutLayer>();

        protected LayoutLayer(string name, Layout layout, ILayoutLayerManager layerManager,
            IList<ILayoutLayerElement> elements = null, IList<ILayoutLayer> sublayers = null,
            LayoutLayerVisible visible = LayoutLayerVisible.Visible, LayoutLayerAccess access = LayoutLayerAccess.Unlocked)
            : base(layerManager, null, visible, access)
        {
            Name = name;
            Layout = layout;
            if (elements != null)
                foreach (var element in elements)
                    Add(element);
            if (sublayers != null)
                foreach (var sublayer in sublayers)
                    Add(sublayer);
        }

        public string Name { get; }

        public Layout Layout { get; }

        public override Guid ID => id;

        public IReadOnlyList<ILayoutLayerElement> Elements => elements;

        public IReadOnlyList<ILayoutLayer> Sublayers => sublayers;

        /// <summary>
        /// Searches this layer, its elements and all sublayers.
        /// </summary>
        public ILayoutLayerElement GetElement(Guid guid)
        {
            if (ID == guid)
                return this;
            var element = elements.FirstOrDefault(e => e.ID == guid);
            if (element != null)
                return element;
            foreach (var sublayer in sublayers)
            {
                element = sublayer.GetElement(guid);
                if (element != null)
                    return element;
            }
            return null;
        }

        public virtual Guid[] GetGuids()
        {
            var list = new List<Guid>();
            foreach (var sublayer in sublayers)
                list.AddRange(sublayer.GetGuids());
            list.AddRange(elements.Select(e => e.ID));
            return list.Distinct().ToArray();
        }

        public void Add(ILayoutLayerElement element)
        {
            element.Parent = this;
            elements.Add(element);
        }

        public void Add(ILayoutLayer sublayer)
        {
            sublayer.Parent = this;
            sublayers.Add(sublayer);
        }

        public void Remove(Guid guid)
        {
            var element = elements.FirstOrDefault(e => e.ID == guid);
            if (element != null)
            {
                elements.Remove(element);
                element.Parent = null;
            }
            var sublayer = sublayers.FirstOrDefault(e => e.ID == guid);
            if (sublayer != null)
            {
                sublayers.Remove(sublayer);
                sublayer.Parent = null;
            }
        }

        public void Clear()
        {
            foreach (var element in elements)
                element.Dispose();
            foreach (var sublayer in sublayers)
                sublayer.Dispose();
            elements.Clear();
            sublayers.Clear();
        }

        /// <summary>
        /// The effective lock of every entry below changes with this layer's, so they update too.
        /// </summary>
        public override void UpdateLock()
        {
            foreach (var sublayer in sublayers)
                sublayer.UpdateLock();
            foreach (var element in elements)
                element.UpdateLock();
            base.UpdateLock();
        }

        public override void UpdateVisible()
        {
            foreach (var sublayer in sublayers)
                sublayer.UpdateVisible();
            foreach (var element in elements)
                element.UpdateVisible();
            base.UpdateVisible();
        }

        public override void Dispose()
        {
            Clear();
        }
    }
}
