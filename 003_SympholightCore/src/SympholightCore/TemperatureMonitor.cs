/*
 * Combines several ITemperatureSensor sources into one reading per sensor type and holds fixed
 * lower and upper limits per hardware base and sensor type. Register adds a source once and
 * indexes it under every type the source reports at that moment. GetTemperature takes the highest
 * reading across the sources for a type. Release empties both collections and disposes any source
 * that implements IDisposable.
 */
namespace SympholightCore
{
    using System;
    using System.Collections.Generic;
    using Torverex.Contracts.Internal;

    internal sealed class TemperatureMonitor : IDisposable
    {
        private readonly List<ITemperatureSensor> sensors = new List<ITemperatureSensor>();

        /// <summary>
        /// Built in Register from each source's GetSensorTypes result and never refreshed, so types
        /// a source reports later are not indexed.
        /// </summary>
        private readonly Dictionary<TemperatureSensorType, List<ITemperatureSensor>> sensorsByType = new Dictionary<TemperatureSensorType, List<ITemperatureSensor>>();

        /// <summary>
        /// Each value pairs a lower bound (Item1) with an upper bound (Item2); the lower bound is 0
        /// in all four entries.
        /// </summary>
        private readonly Dictionary<Tuple<SympholightHardwareBase, TemperatureSensorType>, Tuple<double, double>> limits = new Dictionary<Tuple<SympholightHardwareBase, TemperatureSensorType>, Tuple<double, double>>
        {
            { new Tuple<SympholightHardwareBase, TemperatureSensorType>(SympholightHardwareBase.Odroid, TemperatureSensorType.Cpu), new Tuple<double, double>(0, 80) },
            { new Tuple<SympholightHardwareBase, TemperatureSensorType>(SympholightHardwareBase.Odroid, TemperatureSensorType.Apu), new Tuple<double, double>(0, 55) },
            { new Tuple<SympholightHardwareBase, TemperatureSensorType>(SympholightHardwareBase.Odroid2, TemperatureSensorType.Cpu), new Tuple<double, double>(0, 110) },
            { new Tuple<SympholightHardwareBase, TemperatureSensorType>(SympholightHardwareBase.Odroid2, TemperatureSensorType.Apu), new Tuple<double, double>(0, 60) },
        };

        public TemperatureMonitor()
        {
        }

        ~TemperatureMonitor()
        {
            Release();
        }

        public void Dispose()
        {
            Release();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The monitor owns the registered sources and disposes each one that implements
        /// IDisposable; a second call finds both collections empty and does nothing.
        /// </summary>
        private void Release()
        {
            sensorsByType.Clear();
            for (var i = 0; i < sensors.Count; i++)
            {
                (sensors[i] as IDisposable)?.Dispose();
            }
            sensors.Clear();
        }

        /// <summary>
        /// Returns the pair for an exact hardware and type match, or null when the pair is absent,
        /// for example for any type on a hardware base not listed in the table.
        /// </summary>
        public Tuple<double, double> GetLimits(SympholightHardwareBase hardware, TemperatureSensorType type)
        {
            foreach (var y in limits)
            {
                if (y.Key.Item1 == hardware && y.Key.Item2 == type)
                {
                    return y.Value;
                }
            }
            return null;
        }

        public double GetTemperature(TemperatureSensorType type)
        {
            var x = Double.NaN;
            List<ITemperatureSensor> y;
            if (sensorsByType.TryGetValue(type, out y))
            {
                for (var i = 0; i < y.Count; i++)
                {
                    var value = y[i].GetTemperature(type);
                    // NaN is only a starting value: while x is NaN any reading is taken as is, and
                    // after that only a larger non-NaN reading replaces it, so readings NaN, 50
                    // and 47 give 50.
                    if (Double.IsNaN(x) || (!Double.IsNaN(value) && value > x))
                    {
                        x = value;
                    }
                }
            }
            return x;
        }

        /// <summary>
        /// Rejects null, and ignores a source that is already registered, so no source counts twice
        /// for a type.
        /// </summary>
        internal void Register(ITemperatureSensor instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }
            if (!sensors.Contains(instance))
            {
                sensors.Add(instance);
                var x = instance.GetSensorTypes();
                for (var i = 0; i < x.Count; i++)
                {
                    var type = x[i];
                    List<ITemperatureSensor> y;
                    if (!sensorsByType.TryGetValue(type, out y))
                    {
                        y = new List<ITemperatureSensor>();
                        sensorsByType.Add(type, y);
                    }
                    y.Add(instance);
                }
            }
        }
    }
}
