/*
 * Defines bitmaps for three channel kinds, each tied to one fader function class: ProPhotoColor to
 * RGB, HdrIntensity to intensity and RgbwColor to RGBW. Each type either wraps pixel data it is
 * given or, given only a size, builds its own array through the base CreateChannelData.
 */
using Torverex.OldRenderEngine.Rendering.Faders;
using Torverex.Scripting.Compatibility;

namespace Sympholight.ContentTab.Thumbnails
{
	public sealed class ColorBitmap : ChannelBitmap<ProPhotoColor>
	{
		public ColorBitmap(Size2D size, ProPhotoColor[] channelData): base(RgbFaderFuncSpec.Class, size, channelData)
		{
		}

		/// <summary>
		/// Used by the color bitmap factories when no data array is supplied.
		/// </summary>
		public ColorBitmap(Size2D size) : this(size, CreateChannelData(size))
		{
		}
	}

	public sealed class IntensityBitmap : ChannelBitmap<HdrIntensity>
	{
		public IntensityBitmap(Size2D size, HdrIntensity[] channelData) : base(IntensityFaderFuncSpec.Class, size, channelData)
		{
		}

		public IntensityBitmap(Size2D size) : this(size, CreateChannelData(size))
		{
		}
	}

	public sealed class RgbwBitmap : ChannelBitmap<RgbwColor>
	{
		public RgbwBitmap(Size2D size, RgbwColor[] channelData) : base(RgbwFaderFuncSpec.Class, size, channelData)
		{
		}

		public RgbwBitmap(Size2D size) : this(size, CreateChannelData(size))
		{
		}
	}
}
