using Torverex.Devices.Configuration;

namespace Torverex.OldRenderEngine.Rendering.Faders
{
    /// <summary>
    /// The function specification of intensity faders.
    /// </summary>
    public static class IntensityFaderFuncSpec
    {
        public static readonly DeviceFunctionClass Class = new DeviceFunctionClass(nameof(IntensityFaderFuncSpec));
    }
}
