using System;
using Torverex.Scripting.Compatibility;
using Torverex.OldRenderEngine.Effects.Engine;
using Torverex.Content.Model;
using log4net;
using Torverex.Devices.Configuration;

namespace Sympholight.ContentTab.Thumbnails
{
   /// <summary>
   /// A base type for <see cref="IEffectRenderer"/> implementations.
   /// </summary>
   internal abstract class EffectRenderer : IEffectRenderer, IDisposable
   {
       /// <summary>
       /// The <see cref="RuntimeContentObject"/> that is rendered by this renderer.
       /// </summary>
       protected readonly RuntimeContentObject renderObject;

       /// <summary>
       /// The maximum buffer size.
       /// </summary>
       protected readonly int bufferSize;

       /// <summary>
       /// Volatile so that a read of IsDisposed on another thread sees the latest value.
       /// </summary>
       private volatile bool disposed;
       private ChannelBitmap lastResult;
       private readonly DeviceFunctionClass functionClass;

       protected abstract bool RenderCore(long time, long duration, ChannelBitmap result);
       protected abstract void SetTargetSize(Size2D size);
       protected abstract ChannelBitmap CreateBitmap();

       /// <summary>
       /// Initializes a new instance of <see cref="EffectRenderer"/>.
       /// </summary>
       /// <param name="fnc">The device function class.</param>
       /// <param name="runtimeObject">The runtime object to render.</param>
       /// <param name="bufferSize">The maximum buffer size.</param>
       protected EffectRenderer(DeviceFunctionClass fnc, RuntimeContentObject runtimeObject, int bufferSize)
       {
           if (runtimeObject == null) throw new ArgumentNullException("runtimeObject");
           // Render casts renderObject to IEffect, so any other object is rejected here.
           if (!(runtimeObject is IEffect)) throw new ArgumentException("Expected an effect.", "runtimeObject"); 

           functionClass = fnc;
           renderObject = runtimeObject;
           this.bufferSize = bufferSize;
           // Holds a reference on the effect for the renderer's lifetime; it is released in
           // Dispose.
           renderObject.AddReference();
       }

       /// <summary>
       /// Releases all resources used by this <see cref="EffectRenderer"/>.
       /// </summary>
       public void Dispose()
       {
           Dispose(disposing: true);
       }

       /// <summary>
       /// Releases all resources used by this <see cref="EffectRenderer"/>.
       /// </summary>
       /// <param name="disposing"></param>
       protected void Dispose(bool disposing)
       {
           // This check-then-set is not atomic, so concurrent Dispose calls are not guarded
           // against.
           if (disposed) return;

           disposed = true;
           if (disposing)
           {
               // Subclass cleanup runs before the effect is released and removed from its owner.
               DisposeCore();
               renderObject.Release();
               renderObject.Owner.Remove(renderObject);
               GC.SuppressFinalize(this);
           }
           else
           {
               LogManager.GetLogger("torverex.sympholight.rendering.Render", "IDXS").Debug(
                   $"Disposing '{renderObject.ID}' ({renderObject.Type.Name}) on finalizer thread!");
           }
       }

       /// <summary>
       /// Gets the last result produced by a call to <see cref="Render(long,long,Size2D)"/>.
       /// </summary>
       public ChannelBitmap LastResult
       {
           get => lastResult;
           private set => lastResult = value;
       }

       public bool IsDisposed => disposed;
       public DeviceFunctionClass FunctionClass => functionClass;

       /// <summary>
       /// Renders the stored effect.
       /// </summary>
       /// <param name="time">The relative time in microseconds.</param>
       /// <param name="duration">The total duration in microseconds.</param>
       /// <param name="result">The target bitmap.</param>
       /// <returns></returns>
       public bool Render(long time, long duration, ChannelBitmap result)
       {
           if (result != null)
           {
               SetTargetSize(result.Size);
               ((IEffect) renderObject).Prepare(time, duration);
               // SetTargetSize must run before RenderCore so the position count matches the bitmap
               // size.
               if (RenderCore(time, duration, result)) return true;
           }

           return false;
       }

       /// <summary>
       /// Renders the stored effect into a new bitmap of the specified size and stores it as <see cref="LastResult"/>.
       /// </summary>
       /// <param name="time">The relative time in microseconds.</param>
       /// <param name="duration">The total duration in microseconds.</param>
       /// <param name="targetSize">The size of the target bitmap.</param>
       public bool Render(long time, long duration, Size2D targetSize)
       {
           // Only this overload checks for disposal; the bitmap overload does not.
           if (disposed) throw new ObjectDisposedException(ToString());
           SetTargetSize(targetSize);
           // CreateBitmap returns null when the size has no positions, and the bitmap overload
           // then returns false.
           ChannelBitmap bitmap = CreateBitmap();
           if (Render(time, duration, bitmap))
           {
               // LastResult is replaced only on success; a failed render keeps the previous
               // result.
               LastResult = bitmap;
               return true;
           }

           return false;
       }

       /// <summary>
       /// Disposes the allocated resources.
       /// </summary>
       protected virtual void DisposeCore()
       {
       }
   }
}
