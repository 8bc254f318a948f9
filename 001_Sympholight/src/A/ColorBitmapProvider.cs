/*
 * Supplies renderers that draw 2D color effects into color bitmaps. The provider hands its base
 * four things: the concurrency limit, the RGB fader channel type, the 2D color-effect content
 * class and a bitmap factory. For each effect, Create builds a renderer that uses the base's
 * bufferSize as its resolution.
 */
namespace A
{
	using System;
	using Torverex.Content.Model.ColorEffects;
	using Torverex.Devices.Configuration;
	using Torverex.OldRenderEngine.Effects.Engine;
	using Torverex.OldRenderEngine.Rendering.Faders;
	using Torverex.Scripting.Compatibility;
	using Sympholight.ContentTab.Thumbnails;

	internal sealed class ColorBitmapRenderer : EffectRenderer2D<ProPhotoColor>
	{
		public static readonly DeviceFunctionClass ChannelType = RgbFaderFuncSpec.Class;
		public static readonly Func<Size2D, ChannelBitmap> BitmapFactory = size => new ColorBitmap(size);

		public ColorBitmapRenderer(IRenderEffect<Vector2D, ProPhotoColor> effect, int resolution) : base(ChannelType, effect, resolution)
		{
		}

		protected override ChannelBitmap<ProPhotoColor> CreateBitmap(Size2D size, int resolution)
		{
			// Renderer bitmaps get an array of exactly resolution elements. BitmapFactory instead
			// leaves allocation to the size-only ColorBitmap constructor.
			return new ColorBitmap(size, new ProPhotoColor[resolution]);
		}
	}

	internal sealed class ColorBitmapProvider : RendererFactory2D<ProPhotoColor>
	{
		/// <summary>
		/// Copies the renderer's channel type, so the provider and its renderers report the same
		/// function class.
		/// </summary>
		public static readonly DeviceFunctionClass ChannelType = ColorBitmapRenderer.ChannelType;

		public ColorBitmapProvider(int maxNumberOfConcurrentRenderTasks) : base(maxNumberOfConcurrentRenderTasks, ChannelType, ColorEffectContentClasses.ColorEffect2D, ColorBitmapRenderer.BitmapFactory)
		{
		}

		protected override IEffectRenderer Create(IRenderEffect<Vector2D, ProPhotoColor> effect)
		{
			return new ColorBitmapRenderer(effect, base.bufferSize);
		}
	}
}
