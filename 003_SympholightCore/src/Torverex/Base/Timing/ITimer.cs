using System;

namespace Torverex.Base.Timing
{
    /// <summary>
    /// A periodic timer; Period is in milliseconds and Tick is raised on a pool thread.
    /// </summary>
    public interface ITimer
    {
        int Period { get; set; }

        bool IsRunning { get; }

        event EventHandler Tick;

        void Start();

        void Stop();
    }
}
