using Torverex.Devices.Arrangement;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.Wave3D.LayoutLayers;
using System;

namespace A
{
    /// <summary>
    /// A layout layer element that represents a single element of a screen layout.
    /// </summary>
    internal sealed class LayoutElementLayerElement : LayoutLayerElement
    {
        /// <summary>
        /// The screen identifier.
        /// </summary>
        private readonly Guid screenId;
        /// <summary>
        /// The element identifier.
        /// </summary>
        private readonly Guid elementId;
        /// <summary>
        /// The canvas configuration.
        /// </summary>
        private readonly IWaveCanvasConfiguration canvasConfiguration;
        /// <summary>
        /// The layout layer manager.
        /// </summary>
        private readonly ILayoutLayerManager layerManager;
        /// <summary>
        /// The layout element.
        /// </summary>
        private readonly LayoutElement element;

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutElementLayerElement"/> class.
        /// </summary>
        /// <param name="screenId">The screen identifier.</param>
        /// <param name="element">The element.</param>
        /// <param name="canvasConfiguration">The canvas configuration.</param>
        /// <param name="layerManager">The layer manager.</param>
        /// <param name="parent">The parent layer.</param>
        /// <param name="visible">The visibility.</param>
        /// <param name="access">The locking.</param>
        public LayoutElementLayerElement(Guid screenId, LayoutElement element, IWaveCanvasConfiguration canvasConfiguration, ILayoutLayerManager layerManager, ILayoutLayer parent = null, LayoutLayerVisible visible = LayoutLayerVisible.Visible, LayoutLayerAccess access = LayoutLayerAccess.Unlocked) : base(layerManager, parent, visible, access)
        {
            this.screenId = screenId;
            // The identifier is copied at construction; ID and the scene lookup keep using it even
            // if the element's Id changes later.
            elementId = element.Id;

            this.canvasConfiguration = canvasConfiguration;
            this.layerManager = layerManager;
            this.element = element;
        }

        /// <summary>
        /// Gets the element identifier.
        /// </summary>
        /// <value>
        /// The element identifier.
        /// </value>
        public override Guid ID
        {
            get { return elementId; }
        }

        /// <summary>
        /// Stores the locked state.
        /// </summary>
        protected override void StoreLock()
        {
            // The stored flag is true only when Locked equals the value OF.IQ returns; every other
            // state stores false, so a state that is not fully locked is saved as unlocked.
            element.IsLocked = (int)Locked == OF.IQ(30161);
        }

        /// <summary>
        /// Updates the lock parameters.
        /// </summary>
        public override void UpdateLock()
        {
            // Uses ParentalLocked rather than Locked so the lock inherited from the parent layer
            // reaches the layer manager, not just this entry's own setting.
            bool isLocked = (int)ParentalLocked == OF.IQ(30165);
            layerManager.SetLockedState(elementId, isLocked);

            OnUpdatedLocked();
        }

        /// <summary>
        /// Stores the visible parameters.
        /// </summary>
        protected override void StoreVisible()
        {
            element.IsVisible = (int)Visible == OF.IQ(30169);
        }

        /// <summary>
        /// Updates the visible parameters.
        /// </summary>
        public override void UpdateVisible()
        {
            // Only the layout currently open in the layout editor has entities in the scene, so
            // entries belonging to another screen change nothing here.
            if (screenId != canvasConfiguration.Editors.LayoutEditor.CurrentLayout.ID)
                return;
            WaveEngine.Framework.Entity entity;

            // An element with no entity in the scene lookup is skipped, and OnUpdatedVisible is
            // then not raised either.
            if (!canvasConfiguration.Core.Scene.EntitiesLookupDictionary.TryGetValue(elementId, out entity))
                return;

            // Uses ParentalVisible so a hidden parent also hides this element's entity in the 3D
            // scene.
            bool isVisible = (int)ParentalVisible == OF.IQ(30173);

            entity.IsVisible = isVisible;

            OnUpdatedVisible();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public override void Dispose()
        {
        }
    }
}
