using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WaveEngine.Common.Graphics;
using WaveEngine.Framework.Services;

namespace Sympholight.Wave3D.Utilities
{
    /// <summary>
    /// Turns an image kept as Base64 text (as layout images keep theirs) into a texture of the 3D
    /// view.
    /// </summary>
    public static class Base64ImageUtility
    {
        /// <summary>
        /// Decodes the image into <paramref name="target"/>, or into a new texture when it is null,
        /// and uploads it. Text that holds no image leaves the target as it was.
        /// </summary>
        public static Texture Base64ToTexture(string base64, Texture2D target)
        {
            if (string.IsNullOrEmpty(base64))
                return target;

            BitmapSource bitmap;
            try
            {
                using (var stream = new MemoryStream(Convert.FromBase64String(base64)))
                {
                    var decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                    bitmap = new FormatConvertedBitmap(decoder.Frames[0], PixelFormats.Bgra32, null, 0);
                }
            }
            catch (Exception e) when (e is FormatException || e is NotSupportedException || e is IOException)
            {
                return target;
            }

            var stride = bitmap.PixelWidth * 4;
            var pixels = new byte[stride * bitmap.PixelHeight];
            bitmap.CopyPixels(pixels, stride, 0);

            var texture = target ?? new Texture2D();
            texture.Format = WaveEngine.Common.Graphics.PixelFormat.B8G8R8A8;
            texture.Width = bitmap.PixelWidth;
            texture.Height = bitmap.PixelHeight;
            texture.Levels = 1;
            texture.Faces = 1;
            texture.Data = new[] { new[] { pixels } };
            WaveServices.GraphicsDevice.Textures.UploadTexture(texture);
            return texture;
        }
    }
}
