/*
 * Produces thumbnail bitmaps of design-time effects, either on the calling thread (GetImage) or
 * queued to a background worker (BeginGetImage, then EndGetImage). Both paths find or build a
 * renderer cached per effect ID through the registered factories, rent a pooled bitmap for the
 * renderer's function class and size, and render into it. Factories must be registered before
 * effects of their type can render; until then Create yields null and no image comes back. Pool
 * events keep the renderer cache and claimed runtime effects in step and raise EffectChanged when
 * a renderer is invalidated.
 */
using System;
using System.Threading;
using Torverex.Content.Model;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Scripting.Compatibility;
using SympholightCore;
using A;

namespace Sympholight.ContentTab.Thumbnails
{
    public sealed class RenderManager: IDisposable
    {
        /// <summary>
        /// Add and remove swap the delegate with a compare-and-exchange loop: if another thread
        /// changed the field between the read and the exchange, the loop retries with the value it
        /// found, so no subscription is lost and no lock is taken.
        /// </summary>
        public event EventHandler EffectChanged
        {
            add
            {
                EventHandler prev = effectChangedHandler;
                while (true)
                {
                    EventHandler handler = (EventHandler) Delegate.Combine(prev, value);
                    EventHandler curr = Interlocked.CompareExchange(ref effectChangedHandler, handler, prev);
                    if (curr == prev)
                        break;
                    prev = curr;
                }
            }

            remove
            {
                EventHandler prev = effectChangedHandler;
                while (true)
                {
                    EventHandler handler = (EventHandler) Delegate.Remove(prev, value);
                    EventHandler curr = Interlocked.CompareExchange(ref effectChangedHandler, handler, prev);
                    if (curr == prev)
                        break;
                    prev = curr;
                }
            }
        }

        public RenderManager(RuntimeContent content)
        {
            this.content = content;

            effectManager = new DesignTimeObjectPool();
            effectManager.OwnerChanged += OnEffectCreated;
            effectManager.ObjectChanged += OnEffectReleased;
            
            // When a renderer leaves the cache, the claim on its runtime effect is released in the
            // object pool.
            rendererManager.RendererRemoved += OnEffectRemoved;

            taskRunner.Start();
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public void InvalidatePool()
        {
            bitmapManager.Clear();
        }

        public IAsyncResult BeginGetImage(
            DesignTimeContentObject effect, long time, long duration, Size2D size,
            AsyncCallback callback, object state=null)
        {
            IEffectRenderer renderer = Create(effect);
            if(renderer != null)
            {
                PooledBitmap bitmap = bitmapManager.Rent(renderer.FunctionClass, size);
                if(bitmap != null)
                {
                    RenderTask renderTask = new RenderTask(renderer, time, duration, bitmap);
                    RenderTaskAsyncResult asyncResult = new RenderTaskAsyncResult(renderTask, false, callback, state);
                    taskRunner.AddTask(asyncResult);
                    return asyncResult;
                }
            }
            // With no renderer or no bitmap, a result without a task is made and run on the
            // calling thread, so the caller still gets a completed result and EndGetImage reports
            // false.
            RenderTaskAsyncResult result = new RenderTaskAsyncResult(null, true, callback, state);
            result.Run();
            return result;
        }

        public ChannelBitmap GetImage(
            DesignTimeContentObject effect, long time, long duration, Size2D size)
        {
            IEffectRenderer renderer = Create(effect);
            if(renderer != null)
            {
                PooledBitmap bitmap = bitmapManager.Rent(renderer.FunctionClass, size);
                if(bitmap != null)
                {
                    // On success the rented bitmap is returned marked valid; on failure it goes
                    // back to the pool and null is returned, as it is when no renderer or bitmap
                    // is found.
                    if(renderer.Render(time, duration, bitmap.Bitmap))
                    {
                        bitmap.Bitmap.IsDataValid = true;
                        return bitmap;
                    }
                    bitmap.Dispose();
                }
            }
            return null;
        }

        public bool EndGetImage(IAsyncResult result, out PooledBitmap resultingBitmap)
        {
            RenderTaskAsyncResult r = result as RenderTaskAsyncResult;
            if(r != null)
            {
                var eventHandler = r.AsyncWaitHandle;
                // Blocks until the worker has run the task; the wait handle is disposed afterwards
                // either way.
                if(!r.IsCompleted)
                {
                    if(eventHandler != null)
                        eventHandler.WaitOne();
                }
                if(eventHandler != null)
                    eventHandler.Dispose();

                if(r.RenderTask != null)
                {
                    resultingBitmap = r.RenderTask.Result;
                    if(resultingBitmap != null)
                    {
                        // A finished task hands back its bitmap even if rendering failed;
                        // IsDataValid tells the caller whether the pixels can be used.
                        resultingBitmap.Bitmap.IsDataValid = r.RenderTask.IsSucceeded;
                        return true;
                    }
                    // A null Result means the task is already canceled; Cancel is called again and
                    // the method reports false with a null bitmap.
                    r.RenderTask.Cancel();
                    if(!r.RenderTask.IsCanceled)
                    {
                        return false;
                    }
                }
            }
            resultingBitmap = null;
            return false;
        }

        public void RegisterRendererFactory(IRendererFactory factory2D, IRendererFactory factory3D)
        {
            // The bitmap factory for a function class is registered once: from the 2D factory when
            // one is given, otherwise from the 3D one. For example, passing both adds two renderer
            // factories but registers only the 2D bitmap factory.
            bool is2DOnly = false;

            if(factory2D != null)
            {
                rendererFactories.Add(factory2D);
                bitmapManager.RegisterBitmapFactory(factory2D.FunctionClass, factory2D.BitmapFactory);
                is2DOnly = true;
            }

            if(factory3D != null)
            { 
                rendererFactories.Add(factory3D);
                if(!is2DOnly)
                    bitmapManager.RegisterBitmapFactory(factory3D.FunctionClass, factory3D.BitmapFactory);
            }
        }

        
        public void AddDefaultRenderer<TValueType>(IDeviceFunctionClass functionClass, 
            Torverex.Contracts.Internal.Utils.IValueBufferManager<TValueType> bufferManager)
        {
            // Looks up the 2D and 3D factories for the value type and function class, sized by the
            // buffer manager's buffer length; either may come back null and is then skipped.
            RendererFactoryCollection.GetFactories<TValueType>(functionClass, bufferManager.BufferLength, out IRendererFactory renderer, out IRendererFactory renderer3D);
            RegisterRendererFactory(renderer, renderer3D);
        }

        private IEffectRenderer Create(DesignTimeContentObject effect)
        {
            IEffectRenderer renderer = null;
            if(effect != null)
            {
                // The lock makes lookup and insertion one step, so two threads asking for the same
                // effect ID share one renderer rather than building two.
                lock(createLock)
                {
                    Guid effectId = effect.ID;
                    if (!rendererManager.TryGet(effectId, out renderer))
                    {
                        renderer = CreateRenderer(effect);
                        if(renderer != null)
                        {
                            rendererManager.Add(effectId, renderer);
                        }
                    }
                }
            }
            return renderer;
        }

        private IEffectRenderer CreateRenderer(DesignTimeContentObject effect)
        {
            ContentObjectType type = effect.Type;
            // Only content whose class is a kind of RenderEffect can render; the first registered
            // factory that accepts the type is used.
            if(type.ContentClass.IsKindOf(RenderEffect.Class))
            {
                IRendererFactory rendererFactory = FindFactoryFor(type);
                if(rendererFactory != null)
                {
                    RuntimeContentObject runtimeEffect = effectManager.Claim(effect, content);
                    if(runtimeEffect != null)
                    {
                        IEffectRenderer renderer = rendererFactory.Create(runtimeEffect);
                        // The runtime object is released once the renderer is built; if the
                        // factory returns null, the claim in the pool is released as well, so
                        // nothing stays claimed for an effect that could not render.
                        runtimeEffect.Release();
                        if(renderer != null)
                        {
                            return renderer;
                        }

                        effectManager.Release(effect);
                    }
                }
            }
            return null;
        }

        private void OnEffectReleased(object sender, ContentObjectIdEventArgs e)
        {
            // Dropping the cached renderer makes the next request for this ID rebuild it;
            // listeners then receive the effect ID as sender.
            rendererManager.Invalidate(e.ID);
            RaiseEffectChanged(e.ID);
        }
            
        private void RaiseEffectChanged(Guid effectId)
        {
            EventHandler handler = effectChangedHandler;
            handler?.Invoke(effectId, EventArgs.Empty);
        }
            
        private void OnEffectCreated(object sender, ContentObjectIdEventArgs e)
        {
            rendererManager.Remove(e.ID);
        }

        private void OnEffectRemoved(object sender, ContentObjectIdEventArgs e)
        {
            effectManager.Release(e.ID);
        }

        private IRendererFactory FindFactoryFor(ContentObjectType type)
        {
            return rendererFactories.Find(f => f.IsResponsibleFor(type));
        }

        private void Dispose(bool disposing)
        {
            if (isDisposed)
                return;

            isDisposed = true;
            if (disposing)
            {
                // Stop(true) joins the worker thread, so a render already running finishes before
                // Dispose returns, and tasks still queued are not run.
                taskRunner.Stop(true);

                effectManager.OwnerChanged -= OnEffectCreated;
                effectManager.ObjectChanged -= OnEffectReleased;
                    
                rendererManager.RendererRemoved -= OnEffectRemoved;
            }
        }

        private readonly RuntimeContent content;
        private readonly DesignTimeObjectPool effectManager;
        private volatile bool isDisposed;
        private EventHandler effectChangedHandler;

        private readonly SequenceBitmapPool bitmapManager = new SequenceBitmapPool(16);

        private readonly RendererPool rendererManager = new RendererPool();

        private readonly System.Collections.Generic.List<IRendererFactory> rendererFactories = 
            new System.Collections.Generic.List<IRendererFactory>();

        private readonly RenderWorker taskRunner = new RenderWorker();

        private readonly object createLock = new object();
    }
}
