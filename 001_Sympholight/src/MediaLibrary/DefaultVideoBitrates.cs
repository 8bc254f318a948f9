/*
 * Lists the bitrate choices for a video, and the Description text on each member is the label for
 * that choice.
 */
using System.ComponentModel;

namespace Sympholight.MediaLibrary
{
    public enum DefaultVideoBitrates
    {
        /// <summary>
        /// Auto and Custom take the values 0 and 1. These are below the smallest preset value of
        /// 100, so no preset can share a value with them.
        /// </summary>
        [Description("Auto")]
        Auto = 0,

        [Description("Custom")]
        Custom = 1,

        /// <summary>
        /// Each preset's numeric value is its bitrate in kbps. For example, Preset2000KBit casts to
        /// 2000.
        /// </summary>
        [Description("100 kbps")]
        Preset100KBit = 100,

        [Description("1000 kbps")]
        Preset1000KBit = 1000,

        [Description("2000 kbps")]
        Preset2000KBit = 2000,

        [Description("3000 kbps")]
        Preset3000KBit = 3000,

        [Description("4000 kbps")]
        Preset4000KBit = 4000,

        [Description("5000 kbps")]
        Preset5000KBit = 5000,

        [Description("6000 kbps")]
        Preset6000KBit = 6000,

        [Description("7000 kbps")]
        Preset7000KBit = 7000,

        [Description("8000 kbps")]
        Preset8000KBit = 8000,

        [Description("16000 kbps")]
        Preset16000KBit = 16000,

        [Description("32000 kbps")]
        Preset32000KBit = 32000,

        [Description("64000 kbps")]
        Preset64000KBit = 64000,

        [Description("128000 kbps")]
        Preset128000KBit = 128000,
    }
}
