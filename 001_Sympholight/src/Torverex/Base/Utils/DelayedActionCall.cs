using System;
using System.Threading;

namespace Torverex.Base.Utils
{
    /// <summary>
    /// Runs an action once after a delay and merges the calls that come in meanwhile: a call
    /// while one is pending only replaces the action, so a burst of calls ends in one run of the
    /// last action, the delay after the first call. The action runs on a thread-pool thread.
    /// </summary>
    public sealed class DelayedActionCall
    {
        private readonly object _sync = new object();
        private Timer _timer;
        private Action _pending;

        /// <summary>
        /// Schedules <paramref name="action"/> to run after <paramref name="delayMilliseconds"/>
        /// unless a run is already pending, in which case that run takes this action instead.
        /// </summary>
        public void Execute(int delayMilliseconds, Action action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            lock (_sync)
            {
                var alreadyPending = _pending != null;
                _pending = action;
                if (alreadyPending)
                    return;

                if (_timer == null)
                    _timer = new Timer(Run);
                _timer.Change(Math.Max(0, delayMilliseconds), Timeout.Infinite);
            }
        }

        private void Run(object state)
        {
            Action action;
            lock (_sync)
            {
                action = _pending;
                _pending = null;
            }

            action?.Invoke();
        }
    }
}
