namespace SympholightCore
{
    using System;

    /// <summary>
    /// The temperature sensors of this machine, found once: the kernel's thermal zone and, where
    /// the lm-sensors library is installed, its processor chips.
    /// </summary>
    internal static class TemperatureSensors
    {
        private static readonly Lazy<TemperatureMonitor> LazyMonitor = new Lazy<TemperatureMonitor>(() =>
        {
            var monitor = new TemperatureMonitor();
            monitor.Register(new ThermalZoneSensor());
            try
            {
                monitor.Register(new LmSensors());
            }
            catch (DllNotFoundException)
            {
                // No lm-sensors library on this machine.
            }

            return monitor;
        });

        public static TemperatureMonitor Monitor => LazyMonitor.Value;
    }
}
