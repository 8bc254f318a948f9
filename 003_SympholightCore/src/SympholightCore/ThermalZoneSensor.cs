/*
 * Reads the kernel's first thermal zone from sysfs and reports it as the CPU temperature, offering
 * that type only on Unix.
 */
namespace SympholightCore
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Globalization;

    internal sealed class ThermalZoneSensor : ITemperatureSensor
    {
        public ThermalZoneSensor() { }

        public IList<TemperatureSensorType> GetSensorTypes()
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix)
            {
                return new TemperatureSensorType[] { };
            }
            return new[] { TemperatureSensorType.Cpu };
        }

        /// <summary>
        /// The type argument is ignored, so the same zone is read whatever type is requested.
        /// </summary>
        public double GetTemperature(TemperatureSensorType type)
        {
            try
            {
                var x = new FileInfo("/sys/class/thermal/thermal_zone0/temp");
                if (x.Exists)
                {
                    using (var y = new StreamReader(x.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    {
                        // The file holds an integer in thousandths of a degree, so 45000 becomes
                        // 45.0; a missing file, a parse failure or an I/O error yields NaN.
                        return Int32.Parse(y.ReadToEnd(), CultureInfo.InvariantCulture) / 1000d;
                    }
                }
                return System.Double.NaN;
            }
            catch (Exception)
            {
                return Double.NaN;
            }
        }
    }
}
