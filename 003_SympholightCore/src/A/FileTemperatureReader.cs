/*
 * Reads one temperature from a text file that holds an integer. The reading is offered only for
 * the Primary location and only on Unix platforms.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Torverex.Contracts.Internal.Controllers.Temperature;

namespace A
{
    internal sealed class FileTemperatureReader : ITemperatureReader
    {
        public FileTemperatureReader()
        {
        }

        #region ITemperatureReader Members

        public IList<TemperatureSensorLocation> GetAvailableSensorLocations()
        {
            // On other platforms the list is empty, so a provider indexes this reader under no
            // location.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                return new TemperatureSensorLocation[] { TemperatureSensorLocation.Primary };
            }
            return new TemperatureSensorLocation[0];
        }

        public double ReadTemperature(TemperatureSensorLocation location)
        {
            try
            {
                var file = new FileInfo(UPJ.E(333467));
                if (file.Exists)
                {
                    using (var reader = new StreamReader(file.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    {
                        // The location argument is ignored. The whole file must parse as one
                        // invariant-culture integer, which is divided by 1000, so 45500 gives
                        // 45.5. A missing file, text that does not parse or any other exception
                        // yields NaN.
                        return Int32.Parse(reader.ReadToEnd(), NumberFormatInfo.InvariantInfo) / 1000.0;
                    }
                }
                return Double.NaN;
            }
            catch (Exception)
            {
                return Double.NaN;
            }
        }

        #endregion
    }
}
