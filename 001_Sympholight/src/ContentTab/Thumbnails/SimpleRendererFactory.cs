using System;
using Torverex.Content.Model;
using Torverex.Content.Model.IntensityEffects;
using Torverex.Contracts.Internal.Utils;
using Torverex.Devices.Configuration;
using Torverex.OldRenderEngine.Effects.Engine;
using Torverex.OldRenderEngine.Rendering.Faders;
using Torverex.Scripting.Compatibility;
using log4net;

namespace Sympholight.ContentTab.Thumbnails
{
   /// <summary>
   /// Implements a 2D base class for rendering effects that renders the whole effect.
   /// </summary>
   /// <typeparam name="A"></typeparam>
   internal abstract class EffectRenderer2D<A> : EffectRenderer
   {
       /// <summary>
       /// Number of sample points for the current target size, width*height, or 0 when no usable
       /// size is set. The bitmap given to RenderCore must hold exactly this many values.
       /// </summary>
       private int positionCount;
       private Size2D targetSize;

       /// <summary>
       /// Creates a bitmap of the given size whose data array has exactly length entries, one per
       /// sample point.
       /// </summary>
       protected abstract ChannelBitmap<A> CreateBitmap(Size2D size, int length);

       protected EffectRenderer2D(DeviceFunctionClass functionClass, IRenderEffect<Vector2D, A> renderEffect, int bufferSize)
           : base(functionClass, renderEffect as RuntimeContentObject, bufferSize)
       {
           // Starts empty so that the first SetTargetSize call with a real size always builds the
           // positions.
           targetSize = Size2D.Empty;
       }

       protected sealed override bool RenderCore(long time, long duration, ChannelBitmap result)
       {
           // A bitmap of a different channel type gives null here and the render fails instead of
           // throwing.
           A[] data = (result as ChannelBitmap<A>)?.Data;
           // A bitmap whose length differs from the current position count cannot be filled index
           // for index, so it is rejected.
           if (data == null || positionCount != data.Length) return false;

           // Renders in chunks of at most bufferSize points. For example, 100 points with
           // bufferSize 32 gives chunks of 32, 32, 32 and 4 at offsets 0, 32, 64 and 96.
           for (int i = 0; i < positionCount;)
           {
               int count = Math.Min(positionCount - i, bufferSize);
               // The start index and count select which target positions the effect evaluates, so
               // the chunk lands at the same offset in data.
               IValueBuffer<A> render = ((IRenderEffect<Vector2D, A>) renderObject).Render(time, duration, i, count);
               // A null buffer aborts the whole render; chunks already copied stay in data.
               if (render == null) return false;
               Array.Copy(render.Data, 0, data, i, count);
               // The buffer is released only after its values have been copied, because it is not
               // used again afterwards.
               render.Release();
               i += count;
           }

           return true;
       }

       protected sealed override void SetTargetSize(Size2D size)
       {
           // The positions are rebuilt only when the size changes, so repeated renders at the same
           // size reuse them.
           if (size != targetSize)
           {
               targetSize = size;
               CreateTargetPositions();
           }
       }

       protected sealed override ChannelBitmap CreateBitmap()
       {
           // Returns null when there is no usable size; Render then reports failure for a null
           // bitmap.
           return positionCount <= 0 ? null : CreateBitmap(targetSize, positionCount);
       }

       private void CreateTargetPositions()
       {
           // Resets first so that an empty or degenerate size leaves the renderer with no
           // positions.
           positionCount = 0;
           if (!targetSize.IsEmpty)
           {
               // Fractional sizes are truncated, so a width of 0.9 gives 0 columns and no
               // positions.
               int width = (int) targetSize.Width;
               int height = (int) targetSize.Height;
               if (width > 0 && height > 0)
               {
                   int size = width*height;
                   Vector2D[] positions = new Vector2D[size];
                   // The row and column fill helpers divide by (n - 1), so a single-point axis
                   // needs its own branch to avoid dividing by zero.
                   if (width > 1)
                   {
                       if (height > 1) Vector2DFactory.FillGrid(positions, width, height);
                       else Vector2DFactory.FillRow(positions, width);
                   }
                   else
                   {
                       if (height > 1) Vector2DFactory.FillColumn(positions, height);
                       else Vector2DFactory.FillPoint(positions);
                   }

                   // Only position-dependent effects are told the size and positions; other
                   // effects are still rendered by index.
                   IPositionDependentEffect<Vector2D> posEffect = renderObject as IPositionDependentEffect<Vector2D>;
                   if (posEffect != null)
                   {
                       posEffect.UpdateSize((Vector2D) targetSize);
                       posEffect.UpdateTargetPositions(positions);
                   }

                   // The count is set last, so it stays 0 if any earlier step throws.
                   positionCount = size;
               }
           }
       }
   }

   /// <summary>
   /// Defines a builder for renderer factories of 2D rendering effects.
   /// </summary>
   /// <typeparam name="A"></typeparam>
   internal abstract class RendererFactory2D<A> : RendererFactory
   {
       /// <summary>
       /// Initializes a new instance.
       /// </summary>
       /// <param name="bufferSize">The maximum buffer size.</param>
       /// <param name="fnc">The device function class.</param>
       /// <param name="ctc">The content class.</param>
       /// <param name="fcty">The bitmap factory.</param>
       protected RendererFactory2D(int bufferSize, DeviceFunctionClass fnc, ContentClass ctc, Func<Size2D, ChannelBitmap> fcty)
           : base(bufferSize, fnc, ctc, fcty)
       {
       }

       /// <summary>
       /// Creates an effect renderer.
       /// </summary>
       /// <param name="runtimeObject">The runtime object.</param>
       /// <returns></returns>
       public sealed override IEffectRenderer Create(RuntimeContentObject runtimeObject)
       {
           // An object that is not a 2D render effect with this value type yields null rather than
           // an exception.
           IRenderEffect<Vector2D, A> renderEffect = runtimeObject as IRenderEffect<Vector2D, A>;
           return renderEffect != null ? Create(renderEffect) : null;
       }

       /// <summary>
       /// Creates an effect renderer from the specified render effect.
       /// </summary>
       /// <param name="renderEffect">The render effect.</param>
       /// <returns></returns>
       protected abstract IEffectRenderer Create(IRenderEffect<Vector2D, A> renderEffect);
   }

   /// <summary>
   /// Implements a 3D base class for rendering effects that renders the whole effect.
   /// </summary>
   /// <typeparam name="A"></typeparam>
   internal abstract class EffectRenderer3D<A> : EffectRenderer
   {
       /// <summary>
       /// Number of sample points for the current target size, width*height, or 0 when no usable
       /// size is set.
       /// </summary>
       private int positionCount;
       private Size2D targetSize;

       protected abstract ChannelBitmap<A> CreateBitmap(Size2D size, int length);

       /// <summary>
       /// Initializes a new instance of <see cref="EffectRenderer3D{A}"/>.
       /// </summary>
       /// <param name="functionClass">The device function class.</param>
       /// <param name="renderEffect">The 3D render effect.</param>
       /// <param name="bufferSize">The maximum buffer size.</param>
       protected EffectRenderer3D(DeviceFunctionClass functionClass, IRenderEffect<Vector3D, A> renderEffect, int bufferSize)
           : base(functionClass, renderEffect as RuntimeContentObject, bufferSize)
       {
           // Starts empty so that the first SetTargetSize call with a real size always builds the
           // positions.
           targetSize = Size2D.Empty;
       }

       protected sealed override bool RenderCore(long time, long duration, ChannelBitmap result)
       {
           ChannelBitmap<A> bitmap = result as ChannelBitmap<A>;
           if (bitmap == null) return false;
           A[] data = bitmap.Data;
           // The bitmap must hold exactly one value per sample point.
           if (data == null || positionCount != data.Length) return false;

           for (int i = 0; i < positionCount;)
           {
               // Chunks of at most bufferSize points, written at the same offsets in data.
               int count = Math.Min(positionCount - i, bufferSize);
               IValueBuffer<A> render = ((IRenderEffect<Vector3D, A>) renderObject).Render(time, duration, i, count);
               // A null buffer aborts the render; chunks already copied stay in data.
               if (render == null) return false;
               Array.Copy(render.Data, 0, data, i, count);
               render.Release();
               i += count;
           }

           return true;
       }

       protected sealed override void SetTargetSize(Size2D size)
       {
           if (size != targetSize)
           {
               targetSize = size;
               // Positions are rebuilt only when the size actually changes.
               CreateTargetPositions();
           }
       }

       protected sealed override ChannelBitmap CreateBitmap()
       {
           // Returns null when there is no usable size, which makes Render report failure.
           return positionCount <= 0 ? null : CreateBitmap(targetSize, positionCount);
       }

       private void CreateTargetPositions()
       {
           positionCount = 0;
           if (!targetSize.IsEmpty)
           {
               // Fractional sizes are truncated; anything below 1 in either axis gives no
               // positions.
               int width = (int) targetSize.Width;
               int height = (int) targetSize.Height;
               if (width > 0 && height > 0)
               {
                   int size = width*height;
                   Vector3D[] positions = new Vector3D[size];
                   // A single-point axis is handled separately because the fill helpers divide by
                   // (n - 1).
                   if (width > 1)
                   {
                       if (height > 1) Vector3DFactory.FillGrid(positions, width, height);
                       else Vector3DFactory.FillRow(positions, width);
                   }
                   else
                   {
                       if (height > 1) Vector3DFactory.FillColumn(positions, height);
                       else Vector3DFactory.FillPoint(positions);
                   }

                   IPositionDependentEffect<Vector3D> posEffect = renderObject as IPositionDependentEffect<Vector3D>;
                   if (posEffect != null)
                   {
                       // The flat 2D size is given a depth of 1.0, which matches the z value of
                       // every generated position.
                       posEffect.UpdateSize(new Vector3D(targetSize.Width, targetSize.Height, 1.0));
                       posEffect.UpdateTargetPositions(positions);
                   }

                   // The count is set last, so it stays 0 if any earlier step throws.
                   positionCount = size;
               }
           }
       }
   }

   /// <summary>
   /// Defines a builder for renderer factories of 3D rendering effects.
   /// </summary>
   /// <typeparam name="A"></typeparam>
   internal abstract class RendererFactory3D<A> : RendererFactory
   {
       /// <summary>
       /// Initializes a new instance.
       /// </summary>
       /// <param name="bufferSize">The maximum buffer size.</param>
       /// <param name="fnc">The device function class.</param>
       /// <param name="ctc">The content class.</param>
       /// <param name="fcty">The bitmap factory.</param>
       protected RendererFactory3D(int bufferSize, DeviceFunctionClass fnc, ContentClass ctc, Func<Size2D, ChannelBitmap> fcty)
           : base(bufferSize, fnc, ctc, fcty)
       {
       }

       /// <summary>
       /// Creates an effect renderer.
       /// </summary>
       /// <param name="runtimeObject">The runtime object.</param>
       /// <returns></returns>
       public sealed override IEffectRenderer Create(RuntimeContentObject runtimeObject)
       {
           // An object that is not a 3D render effect with this value type yields null.
           IRenderEffect<Vector3D, A> renderEffect = runtimeObject as IRenderEffect<Vector3D, A>;
           return renderEffect != null ? Create(renderEffect) : null;
       }

       /// <summary>
       /// Creates an effect renderer from the specified render effect.
       /// </summary>
       /// <param name="renderEffect">The render effect.</param>
       /// <returns></returns>
       protected abstract IEffectRenderer Create(IRenderEffect<Vector3D, A> renderEffect);
   }

   /// <summary>
   /// Defines a renderer for 2D content rendering effects that yield <see cref="IntensityBitmap"/>s.
   /// </summary>
   internal sealed class IntensityEffectRenderer2D : EffectRenderer2D<HdrIntensity>
   {
       /// <summary>
       /// Initializes a new instance of <see cref="IntensityEffectRenderer2D"/>.
       /// </summary>
       /// <param name="effect">The 2D intensity effect.</param>
       /// <param name="bufferSize">The maximum buffer size.</param>
       public IntensityEffectRenderer2D(IRenderEffect<Vector2D, HdrIntensity> effect, int bufferSize)
           : base(SupportedFunctionClass, effect, bufferSize)
       {
       }

       public static readonly DeviceFunctionClass SupportedFunctionClass = IntensityFaderFuncSpec.Class;
       /// <summary>
       /// Used by the factory for bitmaps sized by Size2D alone; CreateBitmap below supplies an
       /// explicit data array sized to the position count.
       /// </summary>
       public static readonly Func<Size2D, ChannelBitmap> BitmapFactory = size => new IntensityBitmap(size);

       protected sealed override ChannelBitmap<HdrIntensity> CreateBitmap(Size2D size, int length)
       {
           // The array length must equal the position count, or RenderCore rejects the bitmap.
           return new IntensityBitmap(size, new HdrIntensity[length]);
       }
   }

   /// <summary>
   /// Provides a rendering factory for 2D content rendering effects that yield <see cref="IntensityBitmap"/>s.
   /// </summary>
   internal sealed class IntensityRendererFactory2D : RendererFactory2D<HdrIntensity>
   {
       /// <summary>
       /// Initializes a new instance of <see cref="IntensityRendererFactory2D"/>.
       /// </summary>
       /// <param name="bufferSize">The maximum buffer size.</param>
       public IntensityRendererFactory2D(int bufferSize)
           : base(bufferSize, SupportedFunctionClass, IntensityEffectContentClasses.RenderEffect2D, IntensityEffectRenderer2D.BitmapFactory)
       {
       }

       public static readonly DeviceFunctionClass SupportedFunctionClass = IntensityEffectRenderer2D.SupportedFunctionClass;

       /// <summary>
       /// Creates an effect renderer for the specified render effect.
       /// </summary>
       /// <param name="renderEffect">The render effect.</param>
       /// <returns></returns>
       protected override IEffectRenderer Create(IRenderEffect<Vector2D, HdrIntensity> renderEffect)
       {
           return new IntensityEffectRenderer2D(renderEffect, bufferSize);
       }
   }

   /// <summary>
   /// Defines a renderer for 3D content rendering effects that yield <see cref="IntensityBitmap"/>s.
   /// </summary>
   internal sealed class IntensityEffectRenderer3D : EffectRenderer3D<HdrIntensity>
   {
       /// <summary>
       /// Initializes a new instance of <see cref="IntensityEffectRenderer3D"/>.
       /// </summary>
       /// <param name="effect">The 3D intensity effect.</param>
       /// <param name="bufferSize">The maximum buffer size.</param>
       public IntensityEffectRenderer3D(IRenderEffect<Vector3D, HdrIntensity> effect, int bufferSize)
           : base(SupportedFunctionClass, effect, bufferSize)
       {
       }

       public static readonly DeviceFunctionClass SupportedFunctionClass = IntensityFaderFuncSpec.Class;
       public static readonly Func<Size2D, ChannelBitmap> BitmapFactory = size => new IntensityBitmap(size);

       protected sealed override ChannelBitmap<HdrIntensity> CreateBitmap(Size2D size, int length)
       {
           // The array length must equal the position count, or RenderCore rejects the bitmap.
           return new IntensityBitmap(size, new HdrIntensity[length]);
       }
   }

   /// <summary>
   /// Provides a rendering factory for 3D content rendering effects that yield <see cref="IntensityBitmap"/>s.
   /// </summary>
   internal sealed class IntensityRendererFactory3D : RendererFactory3D<HdrIntensity>
   {
       /// <summary>
       /// Initializes a new instance of <see cref="IntensityRendererFactory3D"/>.
       /// </summary>
       /// <param name="bufferSize">The maximum buffer size.</param>
       public IntensityRendererFactory3D(int bufferSize)
           : base(bufferSize, SupportedFunctionClass, IntensityEffectContentClasses.RenderEffect3D, IntensityEffectRenderer3D.BitmapFactory)
       {
       }

       public static readonly DeviceFunctionClass SupportedFunctionClass = IntensityEffectRenderer3D.SupportedFunctionClass;

       /// <summary>
       /// Creates an effect renderer for the specified render effect.
       /// </summary>
       /// <param name="renderEffect">The render effect.</param>
       /// <returns></returns>
       protected override IEffectRenderer Create(IRenderEffect<Vector3D, HdrIntensity> renderEffect)
       {
           return new IntensityEffectRenderer3D(renderEffect, bufferSize);
       }
   }
}
