/*
 * Runs queued tasks one at a time on a single dedicated thread. AddTask enqueues and signals an
 * auto-reset event; the thread drains the queue, waits on the event when the queue is empty, and
 * raises TaskFinished on that thread after each task. Start must be called before anything runs.
 * Stop ends the loop by setting a flag and enqueuing a null task to wake the thread.
 */
using Torverex.OldRenderEngine.Engine.Core;
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Sympholight.ContentTab.Thumbnails
{
    internal sealed class RenderWorker
    {
        public RenderWorker()
        {
            stateLock = new object();
            wakeUpEvent = new AutoResetEvent(false);
            pendingTasks = new ConcurrentQueue<ITask>();
            // The thread is a foreground thread, so it keeps the process alive until Stop lets its
            // loop end.
            thread = new Thread(ProcessTasks) {Name = "thumbnail worker thread"};
        }

        public event EventHandler TaskFinished
        {
            add
            {
                EventHandler prev = taskFinishedHandler;

                while (true)
                {
                    EventHandler result = (EventHandler) Delegate.Combine(prev, value);
                    EventHandler curr = Interlocked.CompareExchange(ref taskFinishedHandler, result, prev);
                    if (curr == prev)
                    {
                        break;
                    }

                    prev = curr;
                }
            }

            remove
            {
                EventHandler prev = taskFinishedHandler;

                while (true)
                {
                    EventHandler result = (EventHandler) Delegate.Remove(prev, value);
                    EventHandler curr = Interlocked.CompareExchange(ref taskFinishedHandler, result, prev);
                    if (curr == prev)
                    {
                        break;
                    }

                    prev = curr;
                }
            }
        }
        
        public void Start()
        {
            lock (stateLock)
            {
                if (!started)
                {
                    started = true;
                    isStopping = false;
                    thread.Start();
                }
            }
        }

        /// <summary>
        /// Tasks still queued when the flag is set are never run. With force, the caller blocks
        /// under the state lock until the thread exits, which includes waiting for a task already
        /// running.
        /// </summary>
        public void Stop(bool force = false)
        {
            lock (stateLock)
            {
                if (!isStopping)
                {
                    isStopping = true;
                    AddTask(null);
                }

                if (force)
                {
                    thread.Join();
                }
            }
        }

        public void AddTask(ITask renderTask)
        {
            pendingTasks.Enqueue(renderTask);
            // Setting the event after enqueuing means a task added between a failed dequeue and
            // WaitOne leaves the event signalled, so the thread does not sleep while the queue is
            // non-empty.
            wakeUpEvent.Set();
        }

        private void ProcessTasks()
        {
            while (!isStopping)
            {
                if (!(pendingTasks.TryDequeue(out var task)))
                {
                    wakeUpEvent.WaitOne();
                    continue;
                }

                // Null is the wake-up sentinel from Stop; the loop condition then sees isStopping
                // and exits.
                if (task == null)
                {
                    continue;
                }

                task.Run();
                NotifyTaskFinished(task);
            }
        }

        private void NotifyTaskFinished(ITask task)
        {
            EventHandler handler = taskFinishedHandler;
            handler?.Invoke(task, EventArgs.Empty);
        }

        private readonly object stateLock;
        private readonly AutoResetEvent wakeUpEvent;
        private readonly ConcurrentQueue<ITask> pendingTasks;
        private readonly Thread thread;

        private bool started;
        private volatile bool isStopping;
        private EventHandler taskFinishedHandler;
    }
}
