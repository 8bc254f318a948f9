using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Torverex.Devices.ENet.Protocol;
using log4net;

namespace SympholightCore.Cooperation.Management.Model.DataSynchronization
{
    /// <summary>
    /// This class handles the detached queueTasks
    /// </summary>
    internal class QueueTaskManager : IDisposable
    {

        /// <summary>
        /// The thread to do the queue tasks
        /// </summary>
        private Thread _taskThread;

        /// <summary>
        /// Event for synchronizing multiple threads
        /// </summary>
        private readonly ManualResetEvent _waitHandle = new ManualResetEvent(false);


        /// <summary>
        /// Flag if the TaskManager is running
        /// </summary>
        private volatile bool _isRunning;

        /// <summary>
        /// The list of tasks to handle in this extra thread
        /// </summary>
        private readonly Queue<IQueueTask> _queueTasks = new Queue<IQueueTask>();

        /// <summary>
        /// The critical section
        /// </summary>
        private readonly object _ctxLock = new object();

        /// <summary>
        /// The name for the thread
        /// </summary>
        private readonly string _name;
 
        /// <summary>
        /// Constructor
        /// </summary>
        internal QueueTaskManager(string name)
        {
            _name = name;
        }


        /// <summary>
        /// Dispose wait handle
        /// </summary>
        public void Dispose()
        {
            // Only the wait handle is released; Stop must be called first, or the running worker
            // can call a disposed handle.
            _waitHandle.Dispose();
        }

        /// <summary>
        /// The current state of the TaskQueueManager
        /// </summary>
        public bool IsRunning
        {
            get { return _isRunning; }
        }

        /// <summary>
        /// Method to start the TaskManager
        /// </summary>
        public void Start()
        {
            // Start and Stop are not locked against each other, so callers have to avoid racing
            // them.
            if (!_isRunning)
            {
                //set the set flag
                _isRunning = true;

                //create a new thread for handling the queued tasks and start the thread
                _taskThread = new Thread(Run);

                // Example: the name "Sync" gives the thread name "TTSync".
                _taskThread.Name = "TT" + _name;
                _taskThread.Start();
            }
        }

        /// <summary>
        /// Method to stop the TaskManager
        /// </summary>
        public void Stop()
        {
            if (_isRunning)
            {
                _isRunning = false;

                // Wakes a worker blocked in WaitOne so it sees the cleared flag and exits.
                _waitHandle.Set();

                lock (_ctxLock)
                {
                    // Pending tasks are dropped, not run.
                    _queueTasks.Clear();
                }

                // Blocks until the current task finishes; calling Stop from inside a task would
                // deadlock.
                _taskThread.Join();

                _taskThread = null;
            }
        }

        /// <summary>
        /// Method to queue a task for the worker thread
        /// </summary>
        internal bool QueueTask(IQueueTask task)
        {
            // Returns false and drops the task when the manager is not running.
            if (this._isRunning)
            {
                lock (this._ctxLock)
                {
                    this._queueTasks.Enqueue(task);
                    // Signaled inside the lock so the worker's Reset cannot come between the
                    // enqueue and the signal and lose the wakeup.
                    this._waitHandle.Set();
                }
            }
            return this._isRunning;
        }

        /// <summary>
        /// Runs in the own thread and handles the individual queuTasks
        /// </summary>
        private void Run()
        {
            while (_isRunning)
            {
                IQueueTask task = null;

                // Reset happens before the queue is checked, so a task queued after this point
                // signals again and is not missed.
                _waitHandle.Reset();

                do
                {
                    lock (_ctxLock)
                    {
                        if (_queueTasks.Count > 0)
                            task = _queueTasks.Dequeue();
                    }

                    if(task == null && _isRunning)
                        _waitHandle.WaitOne();

                    // Quits waiting on Stop even when no task was dequeued.
                    if (!_isRunning)
                        break;

                } while (task == null);

                // Runs at most one task per pass; a task dequeued just as Stop runs is skipped.
                while (_isRunning && task != null)
                {
                    // An exception thrown by a task is not caught here and ends the worker thread.
                    task.DoTask();
                    task = null;
                }

            }
        }
    }
}
