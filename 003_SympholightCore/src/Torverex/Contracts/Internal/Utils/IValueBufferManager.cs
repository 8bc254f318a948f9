namespace Torverex.Contracts.Internal.Utils
{
    /// <summary>
    /// The value buffers the renderers fill, one value per rendered function.
    /// </summary>
    public interface IValueBufferManager<T>
    {
        /// <summary>
        /// How many values a buffer holds.
        /// </summary>
        int BufferLength { get; }
    }
}
