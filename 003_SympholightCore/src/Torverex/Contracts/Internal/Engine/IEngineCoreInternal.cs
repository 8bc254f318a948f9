using System;

namespace Torverex.Contracts.Internal.Engine
{
    /// <summary>
    /// The render engine as the rest of the program controls it.
    /// </summary>
    public interface IEngineCoreInternal
    {
        /// <summary>
        /// The engine cycles per second.
        /// </summary>
        double Fps { get; }

        /// <summary>
        /// The time between two engine cycles in microseconds.
        /// </summary>
        long UpdateInterval { get; set; }

        /// <summary>
        /// True when the show is to be unloaded after recurring engine errors; otherwise the show
        /// stays loaded and only the error is shown.
        /// </summary>
        bool UnloadShowOnError { get; }

        /// <summary>
        /// Raised when an engine cycle failed.
        /// </summary>
        event EventHandler Failed;

        /// <summary>
        /// Raised when engine cycles keep failing.
        /// </summary>
        event EventHandler RecurringErrorOccurred;

        /// <summary>
        /// Raised when the engine has started.
        /// </summary>
        event EventHandler Started;

        void Start();

        void Stop();

        void Pause();

        void Resume();
    }
}
