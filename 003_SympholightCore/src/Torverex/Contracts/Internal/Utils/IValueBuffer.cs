namespace Torverex.Contracts.Internal.Utils
{
    /// <summary>
    /// A buffer of rendered values, one per rendered function, handed out by a renderer and given
    /// back with <see cref="Release"/> once its values have been read.
    /// </summary>
    public interface IValueBuffer<T>
    {
        /// <summary>
        /// The values of the buffer.
        /// </summary>
        T[] Data { get; }

        /// <summary>
        /// Gives the buffer back; its values must not be read afterwards.
        /// </summary>
        void Release();
    }
}
