using System;
using Torverex.Devices.Configuration;

namespace Sympholight.ContentTab.Thumbnails
{
    /// <summary>
    /// Renders one effect into channel bitmaps of its function class (see EffectRenderer).
    /// </summary>
    public interface IEffectRenderer : IDisposable
    {
        bool IsDisposed { get; }

        DeviceFunctionClass FunctionClass { get; }

        bool Render(long time, long duration, ChannelBitmap result);
    }
}
