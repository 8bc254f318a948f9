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

        void Start();

        void Stop();

        void Pause();

        void Resume();
    }
}
