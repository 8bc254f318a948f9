using System.Runtime.InteropServices;

namespace Sympholight.Common.Utils
{
    /// <summary>
    /// Keeps the system from entering standby while the program runs (standby would stop the light
    /// output), through the thread execution state of the calling thread.
    /// </summary>
    public static class PowerManager
    {
        private const uint EsContinuous = 0x80000000;
        private const uint EsSystemRequired = 0x00000001;

        private static bool _allowSystemStandBy = true;

        public static bool AllowSystemStandBy
        {
            get { return _allowSystemStandBy; }
            set
            {
                _allowSystemStandBy = value;
                SetThreadExecutionState(value ? EsContinuous : EsContinuous | EsSystemRequired);
            }
        }

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);
    }
}
