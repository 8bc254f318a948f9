using Torverex.Devices.Configuration;

namespace Torverex.OldRenderEngine.Rendering.Faders
{
    /// <summary>
    /// The function specification of RGBW colour faders.
    /// </summary>
    public static class RgbwFaderFuncSpec
    {
        public static readonly DeviceFunctionClass Class = new DeviceFunctionClass(nameof(RgbwFaderFuncSpec));
    }
}
