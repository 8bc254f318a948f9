/*
 * Fixture layer whose entities follow the scene editor's list of highlighted device ids. Each
 * change to that collection rebuilds the entity list in place, keeping only ids found in the
 * scene's entity lookup. Visibility changes reach the entities only when the list is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Sympholight.ContentTab.Scenes;
using Sympholight.Interfaces.Wave3D.Config;
using SympholightCore.Arrangement;
using WaveEngine.Framework;

namespace Renbevel.Wave3D.LayoutLayers
{
    public class LayoutLayerSceneEditor : LayoutLayerFixtures
    {
        private readonly SceneEditorWindow sceneEditor;
        private readonly IWaveCanvasConfiguration config;

        /// <summary>
        ///     Initializes a new instance of the LayoutLayerSceneEditor class.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="layout"></param>
        /// <param name="entities"></param>
        /// <param name="sceneEditorControl"></param>
        /// <param name="config"></param>
        /// <param name="visible"></param>
        /// <param name="locked"></param>
        public LayoutLayerSceneEditor(string name, Layout layout, IList<Entity> entities, SceneEditorWindow sceneEditorControl, IWaveCanvasConfiguration config,
                                     LayoutLayerVisible visible = LayoutLayerVisible.Visible, LayoutLayerAccess locked = LayoutLayerAccess.Unlocked)
            : base(name, layout, entities, visible, locked)
        {
            this.sceneEditor = sceneEditorControl;
            this.config = config;
            // Subscribed after both fields are set, because the handler reads sceneEditor and
            // config.
            this.SubscribeHighlightDevices();
        }

        public LayoutLayerSceneEditor(string name, Layout layout, IList<Entity> entities, SceneEditorWindow sceneEditorControl, IWaveCanvasConfiguration config, IList<ILayoutLayer> children,
                                     LayoutLayerVisible visible = LayoutLayerVisible.Visible, LayoutLayerAccess locked = LayoutLayerAccess.Unlocked)
            : base(name, layout, entities, children, visible, locked)
        {
            this.sceneEditor = sceneEditorControl;
            this.config = config;
            this.SubscribeHighlightDevices();
        }


        private void SubscribeHighlightDevices()
        {

            this.sceneEditor.HighlightDevices.CollectionChanged += this.OnHighlightDevicesChanged;
        }
        private void OnHighlightDevicesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // When the current first entity is hidden, the layer state is toggled before the list
            // is replaced.
            if (this.Entities.Count > 0 && !this.Entities[0].IsVisible)
                this.ToggleVisible();

            // Clears the list passed to the constructor in place, since Entities returns that same
            // list.
            Entities.Clear();
            for (int i = 0; i < sceneEditor.HighlightDevices.Count; ++i)
            {
                Guid deviceId = sceneEditor.HighlightDevices[i];

                Entity e1;
                // Ids with no matching scene entity are skipped, so the list can hold fewer items
                // than HighlightDevices.
                if (this.config.Scene.EntitiesLookupDictionary.TryGetValue(deviceId, out e1))
                    this.Entities.Add(e1);
            }
        }

        protected override void UpdateVisible(LayoutLayerVisible value)
        {
            // Even when skipped, the base Visible setter has already stored the new state and will
            // raise PropertyChanged.
            if (this.Entities.Count > 0) // do not update visible state if entities list not initialized
                base.UpdateVisible(value);
        }

        public void MakeVisible()
        {
            // Same check as the collection handler, so callers can re-show the layer without
            // changing the highlight list.
            if (this.Entities.Count > 0 && !this.Entities[0].IsVisible)
                            this.ToggleVisible();
        }
    }
}
