using Torverex.Devices.Configuration;
using Torverex.Scripting.Compatibility;

namespace Sympholight.ContentTab.Thumbnails
{
    /// <summary>
    /// A bitmap of channel values: its channel type is the fader function class of the values
    /// (colour, intensity, RGBW) and its size the rendered resolution. IsDataValid is set once a
    /// render has filled the values; pooled bitmaps are handed out with it cleared.
    /// </summary>
    public abstract class ChannelBitmap
    {
        protected ChannelBitmap(DeviceFunctionClass channelType, Size2D size)
        {
            ChannelType = channelType;
            Size = size;
        }

        public DeviceFunctionClass ChannelType { get; }

        public Size2D Size { get; }

        public bool IsDataValid { get; set; }
    }
}
