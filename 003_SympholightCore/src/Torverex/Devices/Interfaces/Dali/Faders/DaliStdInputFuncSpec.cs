using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Dali.Faders
{
    /// <summary>
    /// The function specification of DALI standard input devices (the instances of a DALI input
    /// device).
    /// </summary>
    public static class DaliStdInputFuncSpec
    {
        public static readonly DeviceFunctionClass Class = new DeviceFunctionClass(nameof(DaliStdInputFuncSpec));
    }
}
