using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;
using Torverex.Base.Utils;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.Cooperation;
using SympholightCore.Cooperation.Management;
using SympholightCore.Cooperation.Model;

namespace SympholightCore.Cooperation.CooperativeRendering
{

    /// <summary>
    /// Hands queued messages to a single worker thread so they are handled in arrival order away
    /// from the receiving thread.
    /// </summary>
    internal sealed class MessageDispatcher : IDisposable
    {
        private System.Threading.Thread thread;
        private volatile bool running;
        private readonly object syncRoot = new object();
        private readonly Queue<TimeSynchronizationWorkItem> queue = new Queue<TimeSynchronizationWorkItem>();
        private readonly ManualResetEvent signal = new ManualResetEvent(false);

        public MessageDispatcher()
        {
        }

        /// <summary>
        /// Releases the managed resources used by this object.
        /// </summary>
        public void Dispose()
        {
            // Dispose the signal
            signal.Dispose();
        }
        //
        // Zusammenfassung:
        //     Als Status des Objektes liefert den, ob der Thread läuft; true für "läuft",
        //     lässt den Status aber nicht setzen.
        //
        // Wert:
        //     true, wenn der Thread läuft, andernfalls false.
        public bool Running
        {
            get
            {
                return running;
            }
        }
        //
        // Zusammenfassung:
        //     Startet den Thread.
        public void Start()
        {
            if (!running)
            {
                running = true;
                thread = new System.Threading.Thread(Run) { Name = "SyncHelper", IsBackground = true };
                thread.Start();
            }
        }
        //
        // Zusammenfassung:
        //     Stoppt den Thread.
        public void Stop()
        {
            if (running)
            {
                // The flag is cleared before the signal is set so the woken worker sees that it
                // must stop. Tasks still queued are discarded, not run.
                running = false;
                // In case the thread is waiting for a signal, set the signal and wait for the thread to end.
                signal.Set();
                lock (syncRoot)
                {
                    queue.Clear();
                }
                // Join blocks until the current task finishes, so Stop must not be called from a
                // dispatched task or it deadlocks.
                thread.Join();
                thread = null;
            }
        }
        //
        // Zusammenfassung:
        //     Überträgt eine Aufgabe zum Dispatchen in die Queue.
        //
        // Parameter:
        //   task:
        //     Die Aufgabe.
        //
        // Rückgabewert:
        //     true, wenn der Thread läuft und die Aufgabe in die Queue eingereiht worden ist;
        //     false, wenn der Thread nicht läuft.
        internal bool Enqueue(TimeSynchronizationWorkItem task)
        {
            // Returns false while stopped so the caller knows the task was dropped. The flag is
            // read again at return, so a concurrent Stop can report false for a task that was
            // enqueued.
            if (running)
            {
                lock (syncRoot)
                {
                    queue.Enqueue(task);
                    signal.Set();
                }
            }
            return running;
        }

        /// <summary>
        /// Thread method that dispatches the queued tasks.
        /// </summary>
        private void Run()
        {
            while (running)
            {
                TimeSynchronizationWorkItem handoverMessageTask = null;
                // The signal is reset before the queue is checked, so an Enqueue that lands
                // between the check and the wait still sets it and the worker does not sleep
                // through it.
                signal.Reset();
                do
                {
                    lock (syncRoot)
                    {
                        if (queue.Count > 0)
                        {
                            handoverMessageTask = queue.Dequeue();
                        }
                    }

                    // A Stop between the loop's check and the Reset above has cleared its signal;
                    // running is already false then, so the worker does not wait for ever.
                    if (handoverMessageTask == null && running)
                    {
                        // Wait for a signal, do not block the lock.
                        signal.WaitOne();
                    }

                    if (!running)
                    {
                        break;
                    }
                } while (handoverMessageTask == null);

                // At most one task runs per pass; the outer loop then picks up the next one.
                while (running && handoverMessageTask != null)
                {
                    handoverMessageTask.TimeSynchronization.ProcessMessage(handoverMessageTask.Interface, handoverMessageTask.Message);
                    handoverMessageTask = null;
                }
            }
        }
    }
}
