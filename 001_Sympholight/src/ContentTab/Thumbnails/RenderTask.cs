using log4net;
using System;
using System.Threading;
using Torverex.OldRenderEngine.Engine.Core;
using SympholightCore;

namespace Sympholight.ContentTab.Thumbnails
{
    /// <summary>
    /// One render job for the worker thread. State moves Pending to Running to Finished, Failed or
    /// Canceled, and state is only read and written with Interlocked so the worker and caller
    /// threads see a consistent value.
    /// </summary>
    internal sealed class RenderTask
    {
        private readonly long duration;
        private readonly IEffectRenderer renderer;
        private readonly long startTime;
        private readonly PooledBitmap result;

        public RenderTask(IEffectRenderer renderer, long startTime, long duration, PooledBitmap result)
        {
            this.renderer = renderer;
            this.startTime = startTime;
            this.duration = duration;
            this.result = result;
        }

        /// <summary>
        /// Finished, Failed and Canceled are the three highest values, so one comparison covers
        /// every end state.
        /// </summary>
        public bool IsFinished => state >= (int) State.Finished;

        public bool IsSucceeded => state == (int) State.Finished;

        public bool IsCanceled => state == (int) State.Canceled;

        /// <summary>
        /// After cancellation the pooled bitmap may already be back in the pool, so it is not
        /// handed out.
        /// </summary>
        public PooledBitmap Result => state == (int) State.Canceled ? null : result;

        private enum State
        {
            Default = 0,
            Pending = 1,
            Running = 2,
            Finished = 3,
            Failed = 4,
            Canceled = 5
        }

        private static readonly ILog logger = LogManager.GetLogger(LogRoot.Thumbnails);
        private int state = (int) State.Pending;

        public void Run()
        {
            // Only a task still Pending runs, so a second Run call does nothing.
            if (Interlocked.CompareExchange(ref state, (int) State.Running, (int) State.Pending) == (int) State.Pending)
            {
                // Stays Failed when the renderer is disposed or throws, so the caller receives the
                // bitmap marked as invalid.
                var nextState = (int) State.Failed;
                try
                {
                    if (!renderer.IsDisposed)
                    {
                        if (renderer.Render(startTime, duration, result.Bitmap))
                        {
                            nextState = (int) State.Finished;
                        }
                        else
                        {
                            nextState = (int) State.Failed;
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Published last, after Render has written into the bitmap, so a reader that sees
                // Finished also sees the pixels. A task canceled while running stays Canceled and
                // gives its bitmap back here.
                if (Interlocked.CompareExchange(ref state, nextState, (int) State.Running) == (int) State.Canceled)
                {
                    result.Dispose();
                }
            }
        }

        /// <summary>
        /// Marks the task Canceled, so it no longer runs and its Result is null, and gives the
        /// bitmap back to the pool; a running task gives it back when Render returns.
        /// </summary>
        public void Cancel()
        {
            int previous = Interlocked.Exchange(ref state, (int) State.Canceled);
            if (previous != (int) State.Running && previous != (int) State.Canceled)
            {
                result.Dispose();
            }
        }
    }
}
