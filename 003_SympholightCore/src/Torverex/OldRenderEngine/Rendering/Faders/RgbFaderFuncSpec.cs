using Torverex.Devices.Configuration;

namespace Torverex.OldRenderEngine.Rendering.Faders
{
    /// <summary>
    /// The function specification of RGB colour faders.
    /// </summary>
    public static class RgbFaderFuncSpec
    {
        public static readonly DeviceFunctionClass Class = new DeviceFunctionClass(nameof(RgbFaderFuncSpec));
    }
}
