using Torverex.Devices.Configuration;
using Torverex.Scripting.Compatibility;

namespace Sympholight.ContentTab.Thumbnails
{
    /// <summary>
    /// A channel bitmap holding one value of type T per pixel, row-major from the top row, so Data
    /// has Size.Width * Size.Height entries.
    /// </summary>
    public class ChannelBitmap<T> : ChannelBitmap
    {
        public ChannelBitmap(DeviceFunctionClass channelType, Size2D size, T[] data) : base(channelType, size)
        {
            Data = data;
        }

        public T[] Data { get; }

        /// <summary>
        /// Values for every pixel of the given size, all default.
        /// </summary>
        protected static T[] CreateChannelData(Size2D size)
        {
            return new T[size.Width * size.Height];
        }
    }
}
