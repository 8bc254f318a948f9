using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Dali.Faders
{
    /// <summary>
    /// The function specification of DALI input devices.
    /// </summary>
    public static class DaliOsmInputFuncSpec
    {
        public static readonly DeviceFunctionClass Class = new DeviceFunctionClass(nameof(DaliOsmInputFuncSpec));
    }
}
