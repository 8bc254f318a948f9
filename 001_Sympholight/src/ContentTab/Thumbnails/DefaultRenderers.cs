/*
 * Plugs RGBW colour effects into thumbnail rendering. Each factory hands its base class the RGBW
 * fader function class, the 2D or 3D RGBW effect content class, and a delegate that builds an
 * RgbwBitmap from a resolution alone. Its Create then wraps one runtime effect in a renderer that
 * carries the factory's buffer length. Each renderer overrides CreateBitmap to give bitmaps a
 * fresh value array of the requested size. The 2D and 3D pairs differ only in the effect's
 * coordinate type, and both draw into 2D bitmaps.
 */
using System;
using Torverex.Content.Model;
using Torverex.Content.Model.RgbwEffects;
using Torverex.Devices.Configuration;
using Torverex.OldRenderEngine.Effects.Engine;
using Torverex.OldRenderEngine.Rendering.Faders;
using Torverex.Scripting.Compatibility;

namespace Sympholight.ContentTab.Thumbnails
{
    internal sealed class RgbwRenderer: EffectRenderer2D<RgbwColor>
    {
        public static readonly DeviceFunctionClass RgbwFuncClass = RgbwFaderFuncSpec.Class;
        /// <summary>
        /// Passed to the factory's base class as the bitmap creator; it receives only a resolution,
        /// not a value count.
        /// </summary>
        public static readonly Func<Size2D, ChannelBitmap> BitmapFactory = resolution => new RgbwBitmap(resolution);

        public RgbwRenderer(IRenderEffect<Vector2D, RgbwColor> renderEffect, int bufferLength):
            base(RgbwFuncClass, renderEffect, bufferLength)
        {
        }

        /// <summary>
        /// Allocates a new array on each call, sized by valueCount; a count of 0 gives an empty
        /// array.
        /// </summary>
        protected override ChannelBitmap<RgbwColor> CreateBitmap(Size2D resolution, int valueCount)
        {
            return new RgbwBitmap(resolution, new RgbwColor[valueCount]);
        }
    }

    internal sealed class RgbwFactory: RendererFactory2D<RgbwColor>
    {
        /// <summary>
        /// Taken from the renderer, so the factory and the renderers it makes report the same
        /// function class.
        /// </summary>
        public static readonly DeviceFunctionClass RgbwFuncClass = RgbwRenderer.RgbwFuncClass;

        public RgbwFactory(int bufferLength)
            : base(bufferLength, RgbwFuncClass, RgbwEffectContentClasses.RgbwEffect2D,
                  RgbwRenderer.BitmapFactory)
        {
        }

        protected override IEffectRenderer Create(IRenderEffect<Vector2D, RgbwColor> effect)
        {
            return new RgbwRenderer(effect, bufferSize);
        }
    }

    internal sealed class Rgbw3DRenderer: EffectRenderer3D<RgbwColor>
    {
        public static readonly DeviceFunctionClass RgbwFuncClass = RgbwFaderFuncSpec.Class;
        public static readonly Func<Size2D, ChannelBitmap> BitmapFactory = resolution => new RgbwBitmap(resolution);

        public Rgbw3DRenderer(IRenderEffect<Vector3D, RgbwColor> renderEffect, int bufferLength):
            base(RgbwFuncClass, renderEffect, bufferLength)
        {
        }

        protected override ChannelBitmap<RgbwColor> CreateBitmap(Size2D resolution, int valueCount)
        {
            return new RgbwBitmap(resolution, new RgbwColor[valueCount]);
        }
    }

    internal sealed class Rgbw3DFactory: RendererFactory3D<RgbwColor>
    {
        public static readonly DeviceFunctionClass RgbwFuncClass = Rgbw3DRenderer.RgbwFuncClass;

        public Rgbw3DFactory(int bufferLength)
            : base(bufferLength, RgbwFuncClass, RgbwEffectContentClasses.RgbwEffect3D,
                  Rgbw3DRenderer.BitmapFactory)
        {
        }

        protected override IEffectRenderer Create(IRenderEffect<Vector3D, RgbwColor> effect)
        {
            return new Rgbw3DRenderer(effect, bufferSize);
        }
    }
}
