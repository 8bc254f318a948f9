using Torverex.Contracts.Internal.Utils;

namespace Torverex.Base.Utils
{
    /// <summary>
    /// The value buffers of one value type, all of the same length.
    /// </summary>
    public sealed class ValueBufferManager<T> : IValueBufferManager<T>
    {
        public ValueBufferManager(int bufferLength)
        {
            BufferLength = bufferLength;
        }

        public int BufferLength { get; }
    }
}
