/*
 * Caches one texture per layout image Id, decoding the image's base64 source on the first request.
 * GetTexture records each newly cached image and subscribes to its ImageSourceChanged event, so
 * that Remove, Clear and Dispose can later unsubscribe it. When an image's source changes, the
 * handler destroys the cached texture on the graphics device. It then decodes the new source,
 * passing the same texture object as the decode target.
 */
using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Arrangement;
using Sympholight.Wave3D.Utilities;
using WaveEngine.Common.Graphics;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;

namespace Sympholight.Wave3D.Export.MaterialTemplates
{
    internal sealed class LayoutImageTextureCache : IDisposable
    {
        private readonly Dictionary<Guid, Texture> textureCache;
        private readonly List<LayoutImage> observedImages;
        private bool disposed;

        public LayoutImageTextureCache() 
        {
            textureCache = new Dictionary<Guid, Texture>();
            observedImages = new List<LayoutImage>();
        }

        public Texture GetTexture(LayoutImage image)
        {
            // A cache hit returns before subscribing, so repeated calls for the same Id attach the
            // handler only once.
            if (textureCache.TryGetValue(image.Id, out Texture textures))
            {
                return textures;
            }
            textures = Base64ImageUtility.Base64ToTexture(image.ImageSource, null);
            textureCache.Add(image.Id, textures);
            observedImages.Add(image);
            image.ImageSourceChanged += OnImageSourceChanged;
            return textures;
        }

        public void Remove(LayoutImage image)
        {
            textureCache.Remove(image.Id);
            observedImages.Remove(image);
            image.ImageSourceChanged -= OnImageSourceChanged;
        }

        public void Clear()
        {
            foreach (var item in observedImages)
                item.ImageSourceChanged -= OnImageSourceChanged;
            observedImages.Clear();
        }

        private void OnImageSourceChanged(object sender, ValueChangedEventArgs<string> e)
        {
            if (!(sender is LayoutImage))
            {
                return;
            }
            if (!textureCache.TryGetValue(((LayoutImage)sender).Id, out var textures))
            {
                return;
            }
            WaveServices.GraphicsDevice.Textures.DestroyTexture(textures);
            // The return value is ignored, so the dictionary entry still refers to the object
            // passed in as the target.
            Base64ImageUtility.Base64ToTexture(((LayoutImage)sender).ImageSource, (Texture2D)(object)textures);
        }

        private void Dispose(bool disposing)
        {
            // This flag makes a second Dispose call do nothing.
            if (!disposed)
            {
                if (disposing)
                    Clear();
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }
    }
}
