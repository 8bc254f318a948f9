/*
 * Keeps one rendered text texture per layout label, keyed by the label's Id, and keeps each
 * texture in step with that label's property-change events. Registering a label renders its
 * texture, records it and attaches handlers. Most handlers redraw the existing texture in place,
 * while the double-valued LayoutLabelOnTextChanged builds a new texture and replaces the material
 * and mesh renderer on the label's scene entity. Unregistering detaches the same handlers, and
 * disposing unregisters every owned label once.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Data.Arrangement;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Arrangement;
using Torverex.Scripting.Compatibility;
using Sympholight.Wave3D.Drawables;
using Sympholight.Wave3D.Materials;
using WaveEngine.Common.Graphics;
using WaveEngine.Components.Graphics3D;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using FontStyle = Torverex.Base.Data.Arrangement.FontStyle;
using FontStretch = Torverex.Base.Data.Arrangement.FontStretch;
using FontWeight = Torverex.Base.Data.Arrangement.FontWeight;
using HorizontalAlignment = Torverex.Base.Data.Arrangement.HorizontalAlignment;
using VerticalAlignment = Torverex.Base.Data.Arrangement.VerticalAlignment;

namespace Sympholight.Wave3D
{
    internal sealed class LayoutLabelTextureManager : IDisposable
    {
        private readonly MyScene _scene;
        /// <summary>
        /// Maps a label Id to its texture; an entry added by RegisterLayoutLabel means that label's
        /// handlers are attached.
        /// </summary>
        private readonly Dictionary<Guid, Texture> _texturesLookupDictionary;
        /// <summary>
        /// Holds the label objects themselves, because detaching event handlers needs the instance
        /// and the dictionary only keeps Ids.
        /// </summary>
        private readonly List<LayoutLabel> _ownedLayoutLabels;
        private readonly LedMaterialManager _materialManager;
        /// <summary>
        /// Set after the first Dispose so that later calls do nothing.
        /// </summary>
        private bool _isDisposed;

        public LayoutLabelTextureManager(MyScene scene, LedMaterialManager materialManager)
        {
            _materialManager = materialManager;
            _texturesLookupDictionary = new Dictionary<Guid, Texture>();
            _ownedLayoutLabels = new List<LayoutLabel>();
            _scene = scene;
        }

        // --------------------------- events & IDisposable ---------------------------

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            if (_isDisposed)
                return;
            if (disposing)
                UnregisterAllLayoutLabels();
            _isDisposed = true;
        }

        // --------------------------- create & destroy ---------------------------

        public Texture RegisterLayoutLabel(LayoutLabel layoutLabel)
        {
            Texture texture;

            // Registering an Id that is already known only redraws and returns the same texture,
            // without adding to the list or subscribing again, so each event still reaches one
            // handler call.
            if (_texturesLookupDictionary.TryGetValue(layoutLabel.Id, out texture))
            {
                TextRenderer.UpdateText(texture, layoutLabel);
                return texture;
            }

            texture = TextRenderer.CreateText(layoutLabel);

            _texturesLookupDictionary.Add(layoutLabel.Id, texture);
            _ownedLayoutLabels.Add(layoutLabel);

            // For each event the compiler picks the overload whose argument type matches that
            // event's delegate. A double-valued event wired to LayoutLabelOnTextChanged, such as
            // width or height if they carry doubles, causes a full rebuild, while one wired to
            // LatelLayoutLabelOnFontChanged only redraws.
            layoutLabel.TextChanged += LayoutLabelOnTextChanged;

            layoutLabel.FontChanged += LatelLayoutLabelOnFontChanged;
            layoutLabel.FontSizeChanged += LatelLayoutLabelOnFontChanged;
            layoutLabel.HorizontalAlignmentChanged += LatelLayoutLabelOnFontChanged;
            layoutLabel.VerticalAlignmentChanged += LatelLayoutLabelOnFontChanged;
            layoutLabel.ForegroundColorChanged += LayoutLabelOnTextChanged;
            layoutLabel.BackgroundColorChanged += LatelLayoutLabelOnFontChanged;
            layoutLabel.FontStretchChanged += LatelLayoutLabelOnFontChanged;
            layoutLabel.FontStyleChanged += LatelLayoutLabelOnFontChanged;
            layoutLabel.FontWeightChanged += LatelLayoutLabelOnFontChanged;
            layoutLabel.WidthChanged += LayoutLabelOnTextChanged;
            layoutLabel.HeightChanged += LayoutLabelOnTextChanged;

            return texture;
        }

        public void UnregisterAllLayoutLabels()
        {
            // Detaches exactly the handlers RegisterLayoutLabel attached. The list is cleared only
            // after the loop, since a List cannot be changed while foreach enumerates it.
            foreach (var ownedTextEntry in _ownedLayoutLabels)
            {
                _texturesLookupDictionary.Remove(ownedTextEntry.Id);

                ownedTextEntry.TextChanged -= LayoutLabelOnTextChanged;

                ownedTextEntry.FontChanged -= LatelLayoutLabelOnFontChanged;
                ownedTextEntry.FontSizeChanged -= LatelLayoutLabelOnFontChanged;
                ownedTextEntry.HorizontalAlignmentChanged -= LatelLayoutLabelOnFontChanged;
                ownedTextEntry.VerticalAlignmentChanged -= LatelLayoutLabelOnFontChanged;
                ownedTextEntry.ForegroundColorChanged -= LayoutLabelOnTextChanged;
                ownedTextEntry.BackgroundColorChanged -= LatelLayoutLabelOnFontChanged;
                ownedTextEntry.FontStretchChanged -= LatelLayoutLabelOnFontChanged;
                ownedTextEntry.FontStyleChanged -= LatelLayoutLabelOnFontChanged;
                ownedTextEntry.FontWeightChanged -= LatelLayoutLabelOnFontChanged;
                ownedTextEntry.WidthChanged -= LayoutLabelOnTextChanged;
                ownedTextEntry.HeightChanged -= LayoutLabelOnTextChanged;
            }

            _ownedLayoutLabels.Clear();
        }

        /// <summary>
        /// Also called by the rebuild path. It leaves the scene entity untouched, and for a label
        /// that was never registered the Remove calls and handler removals have no effect.
        /// </summary>
        public void UnregisterLayoutLabel(LayoutLabel layoutLabel)
        {
            _texturesLookupDictionary.Remove(layoutLabel.Id);

            _ownedLayoutLabels.Remove(layoutLabel);
            layoutLabel.TextChanged -= LayoutLabelOnTextChanged;

            layoutLabel.FontChanged -= LatelLayoutLabelOnFontChanged;
            layoutLabel.FontSizeChanged -= LatelLayoutLabelOnFontChanged;
            layoutLabel.HorizontalAlignmentChanged -= LatelLayoutLabelOnFontChanged;
            layoutLabel.VerticalAlignmentChanged -= LatelLayoutLabelOnFontChanged;
            layoutLabel.ForegroundColorChanged -= LayoutLabelOnTextChanged;
            layoutLabel.BackgroundColorChanged -= LatelLayoutLabelOnFontChanged;
            layoutLabel.FontStretchChanged -= LatelLayoutLabelOnFontChanged;
            layoutLabel.FontStyleChanged -= LatelLayoutLabelOnFontChanged;
            layoutLabel.FontWeightChanged -= LatelLayoutLabelOnFontChanged;
            layoutLabel.WidthChanged -= LayoutLabelOnTextChanged;
            layoutLabel.HeightChanged -= LayoutLabelOnTextChanged;
        }

        private void LatelLayoutLabelOnFontChanged(object sender, ValueChangedEventArgs<FontWeight> e) =>
            LayoutLabelOnFontChanged(sender);

        private void LatelLayoutLabelOnFontChanged(object sender, ValueChangedEventArgs<FontStyle> e) =>
            LayoutLabelOnFontChanged(sender);

        private void LatelLayoutLabelOnFontChanged(object sender, ValueChangedEventArgs<FontStretch> e) =>
            LayoutLabelOnFontChanged(sender);

        private void LatelLayoutLabelOnFontChanged(object sender, ValueChangedEventArgs<ProPhotoColor> e) =>
            LayoutLabelOnFontChanged(sender);

        private void LayoutLabelOnTextChanged(object sender, ValueChangedEventArgs<ProPhotoColor> e) =>
            LayoutLabelOnFontChanged(sender);

        private void LatelLayoutLabelOnFontChanged(object sender, ValueChangedEventArgs<VerticalAlignment> e) =>
            LayoutLabelOnFontChanged(sender);

        private void LatelLayoutLabelOnFontChanged(object sender, ValueChangedEventArgs<HorizontalAlignment> e) =>
            LayoutLabelOnFontChanged(sender);

        private void LatelLayoutLabelOnFontChanged(object sender, ValueChangedEventArgs<double> e) =>
            LayoutLabelOnFontChanged(sender);

        private void LatelLayoutLabelOnFontChanged(object sender, ValueChangedEventArgs<string> e) =>
            LayoutLabelOnFontChanged(sender);

        private void LayoutLabelOnTextChanged(object sender, ValueChangedEventArgs<string> e) =>
            LayoutLabelOnFontChanged(sender);

        /// <summary>
        /// Rebuilds rather than redraws, so the label gets a freshly created texture and the entity
        /// gets a new material that points at it.
        /// </summary>
        private void LayoutLabelOnTextChanged(object sender, ValueChangedEventArgs<double> e)
        {
            var layoutLabel = sender as LayoutLabel;

            if (layoutLabel == null)
                return;

            Entity textEntity;
            // A label with no entity in the scene is skipped, and its texture and registration
            // stay as they were.
            if (!_scene.EntitiesLookupDictionary.TryGetValue(layoutLabel.Id, out textEntity))
                return;

            // The old material and renderer are removed first so that the components added below
            // are not added alongside them.
            textEntity.RemoveComponent<MaterialsMap>(false);
            textEntity.RemoveComponent<MeshRenderer>(false);

            // Unregistering first makes the lookup in RegisterLayoutLabel miss, so it creates a
            // new texture instead of redrawing and returning the old one. It also re-subscribes
            // the handlers after they were removed.
            UnregisterLayoutLabel(layoutLabel);

            var texture = RegisterLayoutLabel(layoutLabel);

            // The material is added before the MeshRenderer and is allocated on the alpha layer
            // for the new texture.
            textEntity.AddComponent(_materialManager.AllocateMaterial(texture, DefaultLayers.Alpha));
            textEntity.AddComponent(new MeshRenderer());
        }

        /// <summary>
        /// Shared path for every handler except the rebuild. It ignores a sender that is not a
        /// LayoutLabel or whose Id has no texture. It redraws into the same Texture object, so
        /// materials that already use that texture need no change.
        /// </summary>
        private void LayoutLabelOnFontChanged(object sender)
        {
            var layoutLabel = sender as LayoutLabel;

            if (layoutLabel == null)
                return;

            Texture texture;

            if (!_texturesLookupDictionary.TryGetValue(layoutLabel.Id, out texture))
                return;

            TextRenderer.UpdateText(texture, layoutLabel);
        }
    }
}
