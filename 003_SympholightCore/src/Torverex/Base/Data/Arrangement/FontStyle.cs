using System;

namespace Torverex.Base.Data.Arrangement
{
    /// <summary>
    /// Style of the font of a layout label; the styles combine.
    /// </summary>
    [Flags]
    public enum FontStyle
    {
        Normal = 0,
        Italic = 1,
        Underline = 2,
        Strikeout = 4
    }
}
