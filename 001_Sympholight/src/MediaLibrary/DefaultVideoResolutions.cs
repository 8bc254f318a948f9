/*
 * Lists the video resolution choices with their labels. Unlike the bitrate presets, these values
 * are indexes from 0 to 4, not pixel sizes.
 */
using System.ComponentModel;

namespace Sympholight.MediaLibrary
{
    public enum DefaultVideoResolutions
    {
        [Description("Custom")]
        Custom = 0,

        [Description("320 x 180")]
        Preset320x180 = 1,

        [Description("640 x 360")]
        Preset640x360 = 2,

        [Description("1280 x 720")]
        Preset1280x720 = 3,

        [Description("1920 x 1080")]
        Preset1920x1080 = 4,
    }
}
