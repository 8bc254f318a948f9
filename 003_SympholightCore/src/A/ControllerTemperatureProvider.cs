/*
 * Combines temperature readings from registered readers for each sensor location, and holds fixed
 * minimum and maximum ranges for each hardware type and location. RegisterTemperatureReader
 * records each reader once and indexes it under every location the reader reports at that moment.
 * GetMaximumTemperature then queries only the readers indexed for the requested location and keeps
 * the highest valid value. Dispose empties the index, disposes any reader that implements
 * IDisposable and forgets them all, so every later query yields NaN.
 */
using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Controllers.Temperature;
using Torverex.Contracts.Internal.Threading;

namespace A
{
    /// <summary>
    /// Default temperature provider implementation. Uses a number of <see cref="ITemperatureReader"/>s to provide temperature data.
    /// </summary>
    internal sealed class ControllerTemperatureProvider : IDisposable, IControllerTemperatureProvider
    {
        private readonly List<ITemperatureReader> readerList = new List<ITemperatureReader>();
        /// <summary>
        /// Filled only by RegisterTemperatureReader; a location with no readers has no key here.
        /// </summary>
        private readonly Dictionary<TemperatureSensorLocation, List<ITemperatureReader>> locationToReaderMap =
            new Dictionary<TemperatureSensorLocation, List<ITemperatureReader>>();

        // device type and sensor location, min and max temperature
        private readonly Dictionary<Tuple<SympholightHardwareBase, TemperatureSensorLocation>, Tuple<double, double>> temperatureRanges =
            new Dictionary<Tuple<SympholightHardwareBase, TemperatureSensorLocation>, Tuple<double, double>>
            {
                { 
                    Tuple.Create(SympholightHardwareBase.PondientPnd80, 
                    TemperatureSensorLocation.Primary), new Tuple<double, double>(0, 80)
                },
                { 
                    Tuple.Create(SympholightHardwareBase.PondientPnd80, 
                    TemperatureSensorLocation.Secondary), new Tuple<double, double>(0, 55)
                },
                { 
                    Tuple.Create(SympholightHardwareBase.PondientPdc100, 
                    TemperatureSensorLocation.Primary), new Tuple<double, double>(0, 110)
                },
                { 
                    Tuple.Create(SympholightHardwareBase.PondientPdc100, 
                    TemperatureSensorLocation.Secondary), new Tuple<double, double>(0, 60)
                },
            };
     
        public ControllerTemperatureProvider()
        {

        }

        ~ControllerTemperatureProvider()
        {
            Dispose(false);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Runs the same way from Dispose and from the finalizer, since the flag is never read; a
        /// second call finds both collections empty and does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            locationToReaderMap.Clear();
            for (int i = 0; i < readerList.Count; i++)
            {
                (readerList[i] as IDisposable)?.Dispose();
            }
            readerList.Clear();
        }

        #region IControllerTemperatureProvider Members

        /// <summary>
        /// Scans the pairs in order rather than indexing the dictionary; PondientPnd80 with
        /// Secondary gives (0, 55), and any pair not in the table gives null, so callers must check
        /// for null.
        /// </summary>
        public Tuple<double, double> GetTemperatureRange(SympholightHardwareBase targetDevice, TemperatureSensorLocation location)
        {
            foreach (var pair in temperatureRanges)
            {
                if (pair.Key.Item1 == targetDevice && pair.Key.Item2 == location)
                {
                    return pair.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the maximum temperature reported by the readers registered for the given sensor location.
        /// </summary>
        public double GetMaximumTemperature(TemperatureSensorLocation location)
        {
            // NaN stands for no reading yet, and it is returned unchanged when no readers are
            // registered for the location.
            double temperature = Double.NaN;
            List<ITemperatureReader> readers;
            if (locationToReaderMap.TryGetValue(location, out readers))
            {
                for (int i = 0; i < readers.Count; i++)
                {
                    double current = readers[i].ReadTemperature(location);
                    // A NaN reading never replaces a real one, but while the result is still NaN
                    // any reading replaces it, even NaN. Readings NaN, 42, 38 give 42, and
                    // readings 40, NaN give 40.
                    if (Double.IsNaN(temperature) || (!Double.IsNaN(current) && current > temperature))
                    {
                        temperature = current;
                    }
                }
            }            
            return temperature;
        }

        public void RegisterTemperatureReader(ITemperatureReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException(UPJ.E(333454));
            }
            // Registering the same reader again changes nothing, so its locations are indexed only
            // once.
            if (!readerList.Contains(reader))
            {
                readerList.Add(reader);
                // The locations are read only here, so locations a reader offers later are not
                // indexed.
                var locations = reader.GetAvailableSensorLocations();
                for (int i = 0; i < locations.Count; i++)
                {
                    TemperatureSensorLocation location = locations[i];
                    List<ITemperatureReader> readers;
                    if (!locationToReaderMap.TryGetValue(location, out readers))
                    {
                        readers = new List<ITemperatureReader>();
                        locationToReaderMap.Add(location, readers);
                    }
                    readers.Add(reader);
                }
            }
        }

        #endregion
    }
}
