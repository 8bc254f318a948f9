using System;
using Torverex.Content.Model;
using Torverex.Devices.Configuration;
using Torverex.Scripting.Compatibility;

namespace Sympholight.ContentTab.Thumbnails
{
    /// <summary>
    /// Makes the thumbnail renderers of one device function class for the effects it is
    /// responsible for (see RendererFactory), and the bitmaps they render into.
    /// </summary>
    public interface IRendererFactory
    {
        DeviceFunctionClass FunctionClass { get; }

        Func<Size2D, ChannelBitmap> BitmapFactory { get; }

        bool IsResponsibleFor(ContentObjectType contentType);

        IEffectRenderer Create(RuntimeContentObject runtimeObject);
    }
}
