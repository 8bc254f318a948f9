using Torverex.Devices.Configuration;

namespace Torverex.OldRenderEngine.Rendering.Faders
{
    /// <summary>
    /// The function specification of single byte (DMX channel) faders.
    /// </summary>
    public static class ByteFaderFuncSpec
    {
        public static readonly DeviceFunctionClass Class = new DeviceFunctionClass(nameof(ByteFaderFuncSpec));
    }
}
