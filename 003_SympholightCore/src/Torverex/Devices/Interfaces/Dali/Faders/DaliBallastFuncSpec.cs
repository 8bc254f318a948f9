using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Dali.Faders
{
    /// <summary>
    /// The function specification of DALI ballasts (control gear).
    /// </summary>
    public static class DaliBallastFuncSpec
    {
        public static readonly DeviceFunctionClass Class = new DeviceFunctionClass(nameof(DaliBallastFuncSpec));
    }
}
