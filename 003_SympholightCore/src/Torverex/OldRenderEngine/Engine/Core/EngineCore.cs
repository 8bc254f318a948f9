// Stand-in for the product's renderer (Torverex.OldRenderEngine): the engine holds the runtime
// content and runs the cycle that moves the sequences on; rendering, mixing and DMX output of
// the effects are not rebuilt here. The content model it works on is real.
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Engine;

namespace Torverex.OldRenderEngine.Engine.Core
{
    /// <summary>
    /// The render engine: the runtime content of the show and the cycle that plays it.
    /// </summary>
    public class EngineCore : IEngineCoreInternal
    {
        private readonly object _sync = new object();
        private Thread _thread;
        private volatile bool _running;
        private volatile bool _paused;
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(EngineCore));

        /// <summary>
        /// Failures closer together than this (microseconds of engine time) count as recurring.
        /// </summary>
        private const long RecurringErrorWindow = 10000000;

        private long _lastFailure = -1;
        private bool _failing;

        public EngineCore(DesignTimeContent designTimeContent)
        {
            RuntimeContent = new RuntimeContent(designTimeContent);
            Sequencer = new Torverex.OldRenderEngine.Sequencer.Engine.Sequencer(RuntimeContent);
            UpdateInterval = 25000;
        }

        public RuntimeContent RuntimeContent { get; }

        public Torverex.OldRenderEngine.Sequencer.Engine.Sequencer Sequencer { get; }

        /// <summary>
        /// Where the renderer's tasks run.
        /// </summary>
        public TaskScheduler Pool
        {
            get { return TaskScheduler.Default; }
        }

        /// <summary>
        /// The time between two engine cycles in microseconds.
        /// </summary>
        public long UpdateInterval { get; set; }

        public double Fps
        {
            get { return UpdateInterval > 0 ? 1000000.0 / UpdateInterval : 0.0; }
        }

        /// <summary>
        /// When the engine was started, in UTC ticks; 0 before.
        /// </summary>
        public long StartTime { get; private set; }

        /// <summary>
        /// How far the engine's cycles have played, in microseconds of engine time (paused cycles
        /// do not count); 0 before the first cycle.
        /// </summary>
        public long Position { get; private set; }

        /// <summary>
        /// Where the engine's cycle stands: not started, running, paused (open) or stopped.
        /// </summary>
        public EngineState State
        {
            get
            {
                if (_running)
                {
                    return _paused ? EngineState.Open : EngineState.Running;
                }
                return StartTime == 0 ? EngineState.NotInitialized : EngineState.Closed;
            }
        }

        /// <summary>
        /// True when the show is to be unloaded after recurring errors of the engine's cycle.
        /// </summary>
        public bool UnloadShowOnError { get; set; }

        /// <summary>
        /// Raised when a cycle failed for the first time (the show is then reloaded).
        /// </summary>
        public event EventHandler Failed;

        /// <summary>
        /// Raised when a cycle failed again within ten seconds of the last failure.
        /// </summary>
        public event EventHandler RecurringErrorOccurred;

        /// <summary>
        /// Raised when the engine's cycle has started.
        /// </summary>
        public event EventHandler Started;

        /// <summary>
        /// Raised when the engine's cycle has stopped.
        /// </summary>
        public event EventHandler Stopped;

        /// <summary>
        /// Raised after each cycle of the running engine, paused or not, with the time of the high
        /// resolution counter (microseconds): the output of the cycle goes out then.
        /// </summary>
        public event EventHandler<long> Cycled;

        /// <summary>
        /// Moves the engine's start to the given time, so that its clock runs with the time master
        /// of the cooperating instances.
        /// </summary>
        public void SetSynchronisationStart(long startTime)
        {
            StartTime = startTime;
        }

        public void Start()
        {
            lock (_sync)
            {
                if (_running)
                {
                    return;
                }
                _running = true;
                _paused = false;
                StartTime = DateTime.UtcNow.Ticks;
                _thread = new Thread(Run) { IsBackground = true, Name = "EngineCore" };
                _thread.Start();
            }
            Started?.Invoke(this, EventArgs.Empty);
        }

        public void Stop()
        {
            Thread thread;
            lock (_sync)
            {
                _running = false;
                thread = _thread;
                _thread = null;
            }
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join();
            }
            if (thread != null)
            {
                Stopped?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Pause()
        {
            _paused = true;
        }

        public void Resume()
        {
            _paused = false;
        }

        /// <summary>
        /// One engine cycle: moves the sequences on by <paramref name="elapsed"/> microseconds; a
        /// failing cycle raises Failed, or RecurringErrorOccurred when the last failure was less
        /// than ten seconds (of engine time <paramref name="now"/>) ago; further failing cycles in
        /// a row raise nothing more.
        /// </summary>
        internal void Cycle(long elapsed, long now)
        {
            try
            {
                Sequencer.Update(elapsed);
                _failing = false;
            }
            catch (Exception ex)
            {
                // Cycles that keep failing one after the other are reported once.
                if (_failing)
                {
                    return;
                }
                _failing = true;
                Log.Error("Engine cycle failed", ex);
                bool recurring = _lastFailure >= 0 && now - _lastFailure < RecurringErrorWindow;
                _lastFailure = now;
                (recurring ? RecurringErrorOccurred : Failed)?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Run()
        {
            var clock = Stopwatch.StartNew();
            long last = 0;
            while (_running)
            {
                long now = clock.ElapsedTicks * 1000000 / Stopwatch.Frequency;
                if (!_paused)
                {
                    Cycle(now - last, now);
                    Position += now - last;
                }
                last = now;
                Cycled?.Invoke(this, Torverex.Fundamentals.HighResolutionCounter.Microseconds);

                long sleep = Math.Max(1L, UpdateInterval / 1000);
                Thread.Sleep((int)Math.Min(sleep, int.MaxValue));
            }
        }
    }
}
