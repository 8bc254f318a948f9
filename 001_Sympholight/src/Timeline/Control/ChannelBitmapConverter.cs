/*
 * Turns a channel bitmap of RGB, intensity or RGBW samples into a WPF BitmapSource in Bgra32,
 * acting as a TypeConverter. The converter owns one byte buffer sized from BitmapSize. ConvertTo
 * asks CopyBitmap to fill that buffer and builds a BitmapSource only if the copy succeeds.
 * CopyBitmap unwraps pooled bitmaps and picks a typed overload from the bitmap's channel type;
 * each overload writes four bytes per sample in blue, green, red, alpha order. Any source whose
 * size differs from BitmapSize is refused, so BitmapSize must be set to match before converting.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Torverex.Base.Utils;
using Torverex.OldRenderEngine.Rendering.Faders;
using Torverex.Scripting.Compatibility;
using Sympholight.ContentTab.Thumbnails;

namespace Sympholight.Timeline.Control
{
    public class ChannelBitmapConverter : TypeConverter
    {
        private Size2D bitmapSize;
        private int bitmapStride;
        /// <summary>
        /// Reused by every conversion; its length is stride times height, and each typed copy
        /// checks that length against the sample count before writing.
        /// </summary>
        private byte[] bitmapData;

        public ChannelBitmapConverter(Size2D bitmapSize)
        {
            BitmapSize = bitmapSize;
        }

        /// <summary>
        /// Indicate the resolution of the bitmap that will be produced.
        /// Different sizes will not be copied.
        /// </summary>
        public Size2D BitmapSize
        {
            get { return bitmapSize; }
            set
            {
                var width = (int)value.Width;
                var height = (int)value.Height;
                // Example: a 100 by 20 size gives a stride of 100 * 4 = 400 bytes and a buffer of
                // 400 * 20 = 8000 bytes; the int casts truncate a fractional width or height.
                var tempBitmapStride = width * bitmapPixelBytes;
                var tempBitmapDataSize = tempBitmapStride * height;
                bitmapSize = value;
                bitmapStride = tempBitmapStride;
                bitmapData = new byte[tempBitmapDataSize];
            }
        }

        private static readonly Size2D bitmapFormatSourceSize = new Size2D(4, 1);
        private static readonly PixelFormat bitmapFormat = PixelFormats.Bgra32;
        /// <summary>
        /// Static initializers run in declaration order, so bitmapFormat must stay above this line,
        /// or BitsPerPixel would be read from an unset format; for Bgra32 it is 32, which gives 4
        /// bytes per pixel.
        /// </summary>
        private static readonly int bitmapPixelBytes = (bitmapFormat.BitsPerPixel / 8);

        /// <summary>
        /// This converter only works to convert to a BitmapSource.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(BitmapSource))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts the given value to the specified resource type using the specified context and culture information.
        /// </summary>
        /// <param name="context">
        /// An <see cref="ITypeDescriptorContext"/> that provides a format context.
        /// </param>
        /// <param name="culture">
        /// A <see cref="CultureInfo"/>. If null is passed, the current culture is assumed.
        /// </param>
        /// <param name="value">The object to convert.</param>
        /// <param name="destinationType">The Type to convert the value parameter to.</param>
        /// <returns>
        /// Returns the created BitmapSource when the <paramref name="value"/> is a <see cref="ChannelBitmap"/>
        /// that could be copied; otherwise null.
        /// </returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // A null value gives null for BitmapSource; for other destination types a null value
            // also reaches the final return, because the as-cast yields null.
            if ((value == null) && (destinationType == typeof(BitmapSource)))
                return null;

            var bitmapValue = value as ChannelBitmap;

            if ((bitmapValue != null) && CopyBitmap(bitmapValue))
            {
                // The 4 and 1 of bitmapFormatSourceSize go into the dpiX and dpiY arguments of
                // BitmapSource.Create, and Bgra32 needs no palette.
                return BitmapSource.Create((int) bitmapSize.Width, (int) bitmapSize.Height,
                    bitmapFormatSourceSize.Width, bitmapFormatSourceSize.Height, bitmapFormat, null,
                    bitmapData, bitmapStride);
            }

            return null;
        }

        private bool CopyBitmap(ChannelBitmap bitmap)
        {
            var pooledBitmap = bitmap as PooledBitmap;

            if (pooledBitmap != null)
            {
                // The inner Bitmap is copied instead of the pooled object itself.
                return CopyBitmap(pooledBitmap.Bitmap);
            }
            if (bitmap.ChannelType == RgbFaderFuncSpec.Class)
            {
                // If the object is not actually of that generic type, the as-cast gives null and
                // the typed overload returns false.
                return CopyBitmap(bitmap as ChannelBitmap<ProPhotoColor>);
            }
            if (bitmap.ChannelType == IntensityFaderFuncSpec.Class)
            {
                return CopyBitmap(bitmap as ChannelBitmap<HdrIntensity>);
            }
            if (bitmap.ChannelType == RgbwFaderFuncSpec.Class)
            {
                return CopyBitmap(bitmap as ChannelBitmap<RgbwColor>);
            }
            // Channel types other than these three yield no image.
            return false;
        }

        private bool CopyBitmap(ChannelBitmap<ProPhotoColor> bitmap)
        {
            // The size must equal BitmapSize exactly; a bitmap of another resolution is not
            // scaled.
            if ((bitmap != null) && bitmap.IsDataValid && (bitmap.Size == bitmapSize))
            {
                var sourceData = bitmap.Data;

                // Guards against a Data array whose length does not match width times height,
                // which would otherwise write past the buffer or leave part of it stale.
                if (bitmapData.Length == sourceData.Length*bitmapPixelBytes)
                {
                    for (var i = 0; i < sourceData.Length; i++)
                    {
                        var src = sourceData[i];
                        var t = i*bitmapPixelBytes;
                        bitmapData[t] = MathHelper.FloatToSaturatedByte(src.B);
                        bitmapData[t + 1] = MathHelper.FloatToSaturatedByte(src.G);
                        bitmapData[t + 2] = MathHelper.FloatToSaturatedByte(src.R);
                        bitmapData[t + 3] = MathHelper.FloatToSaturatedByte(src.A);
                    }
                    return true;
                }
            }
            else
            {
                // On refusal the buffer is zeroed, and the false return still makes ConvertTo
                // return null.
                Array.Clear(bitmapData, 0, bitmapData.Length);
            }
            return false;
        }

        private bool CopyBitmap(ChannelBitmap<HdrIntensity> bitmap)
        {
            if ((bitmap != null) && (bitmap.Size == bitmapSize))
            {
                var sourceData = bitmap.Data;

                if (bitmapData.Length == sourceData.Length*bitmapPixelBytes)
                {
                    for (var i = 0; i < sourceData.Length; i++)
                    {
                        var src = sourceData[i];
                        // Intensity becomes gray: the same byte goes into blue, green and red, and
                        // alpha is converted separately.
                        var c = MathHelper.FloatToSaturatedByte(src.I);
                        var a = MathHelper.FloatToSaturatedByte(src.A);
                        var t = i*bitmapPixelBytes;
                        bitmapData[t] = c;
                        bitmapData[t + 1] = c;
                        bitmapData[t + 2] = c;
                        bitmapData[t + 3] = a;
                    }
                    return true;
                }
            }
            return false;
        }

        private bool CopyBitmap(ChannelBitmap<RgbwColor> bitmap)
        {
            if ((bitmap != null) && bitmap.IsDataValid && (bitmap.Size == bitmapSize))
            {
                var sourceData = bitmap.Data;

                if (bitmapData.Length == sourceData.Length*bitmapPixelBytes)
                {
                    for (var i = 0; i < sourceData.Length; i++)
                    {
                        var src = sourceData[i];
                        var t = i*bitmapPixelBytes;
                        // White is blended into each color channel at a quarter weight: R 0.8 with
                        // W 0.4 gives 0.8*0.75 + 0.4*0.25 = 0.7 before conversion to a byte.
                        bitmapData[t] = MathHelper.FloatToSaturatedByte(src.B*0.75f + src.W*0.25f);
                        bitmapData[t + 1] = MathHelper.FloatToSaturatedByte(src.G*0.75f + src.W*0.25f);
                        bitmapData[t + 2] = MathHelper.FloatToSaturatedByte(src.R*0.75f + src.W*0.25f);
                        bitmapData[t + 3] = MathHelper.FloatToSaturatedByte(src.A);
                    }
                    return true;
                }
            }
            else
            {
                Array.Clear(bitmapData, 0, bitmapData.Length);
            }
            return false;
        }
    }
}
