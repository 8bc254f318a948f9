using System;
using System.Threading;

namespace Torverex.Base.Timing
{
    /// <summary>
    /// <see cref="ITimer"/> over <see cref="System.Threading.Timer"/>.
    /// </summary>
    public sealed class ThreadingTimer : ITimer, IDisposable
    {
        private readonly object _sync = new object();
        private Timer _timer;

        public int Period { get; set; } = 100;

        public bool IsRunning
        {
            get { lock (_sync) { return _timer != null; } }
        }

        public event EventHandler Tick;

        public void Start()
        {
            lock (_sync)
            {
                if (_timer == null)
                    _timer = new Timer(OnTimer, null, Period, Period);
            }
        }

        public void Stop()
        {
            lock (_sync)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void OnTimer(object state)
        {
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
