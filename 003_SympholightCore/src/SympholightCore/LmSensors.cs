/*
 * Discovers CPU and APU temperature inputs through the native libsensors library and reads them on
 * demand as an ITemperatureSensor. The constructor initializes the library only on Unix. It then
 * walks the detected chips, their features and their subfeatures. Each temperature-input
 * subfeature of a coretemp or k10temp chip is recorded as a SensorEntry that holds the chip
 * pointer and the subfeature number. GetSensorTypes and GetTemperature work only from that
 * recorded list, and GetTemperature reads live values through sensors_get_value. Release, reached
 * from Dispose or the finalizer, empties the list and calls sensors_cleanup once, after which
 * reads return NaN.
 */
namespace SympholightCore
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    internal sealed class LmSensors : ITemperatureSensor, IDisposable
    {
        /// <summary>
        /// The numeric values are compared against the Type field that libsensors fills in, so
        /// renumbering them breaks the Temp check in the constructor.
        /// </summary>
        internal enum FeatureType
        {
            In = 0,
            Fan = 1,
            Temp = 2,
            Power = 3,
            Energy = 4,
            Curr = 5,
            Humidity = 6,
            Vid = 16,
            Intrusion = 17,
            BeepEnable = 24,
        }

        /// <summary>
        /// Each subfeature code is its feature code shifted left by eight bits plus an index, and
        /// alarm-style entries sit a further 128 higher: Temp is 2, so TempInput is 2 * 256 = 512
        /// and TempAlarm is 512 + 128 = 640.
        /// </summary>
        internal enum SubfeatureType
        {
            InInput = 0,
            InMin = 1,
            InMax = 2,
            InLcrit = 3,
            InCrit = 4,
            InAverage = 5,
            InLowest = 6,
            InHighest = 7,
            InAlarm = 128,
            InMinAlarm = 129,
            InMaxAlarm = 130,
            InBeep = 131,
            InLcritAlarm = 132,
            InCritAlarm = 133,
            FanInput = 256,
            FanMin = 257,
            FanMax = 258,
            FanAlarm = 384,
            FanFault = 385,
            FanDiv = 386,
            FanBeep = 387,
            FanPulses = 388,
            FanMinAlarm = 389,
            FanMaxAlarm = 390,
            TempInput = 512,
            TempMax = 513,
            TempMaxHyst = 514,
            TempMin = 515,
            TempCrit = 516,
            TempCritHyst = 517,
            TempLcrit = 518,
            TempEmergency = 519,
            TempEmergencyHyst = 520,
            TempLowest = 521,
            TempHighest = 522,
            TempMinHyst = 523,
            TempLcritHyst = 524,
            TempAlarm = 640,
            TempMaxAlarm = 641,
            TempMinAlarm = 642,
            TempCritAlarm = 643,
            TempFault = 644,
            TempType = 645,
            TempOffset = 646,
            TempBeep = 647,
            TempEmergencyAlarm = 648,
            TempLcritAlarm = 649,
            PowerAverage = 768,
            PowerAverageHighest = 769,
            PowerAverageLowest = 770,
            PowerInput = 771,
            PowerInputHighest = 772,
            PowerInputLowest = 773,
            PowerCap = 774,
            PowerCapHyst = 775,
            PowerMax = 776,
            PowerCrit = 777,
            PowerAverageInterval = 896,
            PowerAlarm = 897,
            PowerCapAlarm = 898,
            PowerMaxAlarm = 899,
            PowerCritAlarm = 900,
            EnergyInput = 1024,
            CurrInput = 1280,
            CurrMin = 1281,
            CurrMax = 1282,
            CurrLcrit = 1283,
            CurrCrit = 1284,
            CurrAverage = 1285,
            CurrLowest = 1286,
            CurrHighest = 1287,
            CurrAlarm = 1408,
            CurrMinAlarm = 1409,
            CurrMaxAlarm = 1410,
            CurrBeep = 1411,
            CurrLcritAlarm = 1412,
            CurrCritAlarm = 1413,
            HumidityInput = 1536,
            Vid = 4096,
            IntrusionAlarm = 4352,
            IntrusionBeep = 4353,
            BeepEnable = 6144,
        }

        /// <summary>
        /// Bit values that combine with OR, so a marshaled Flags value can hold several at once,
        /// for example Readable | Writable = 3.
        /// </summary>
        [Flags]
        internal enum SubfeatureFlags
        {
            None = 0,
            Readable = 1,
            Writable = 2,
            ComputeMapping = 4,
        }

        /// <summary>
        /// Sequential layout maps the fields in declared order onto the native structure at the
        /// pointer, so adding, removing or reordering a field shifts every later one.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class ChipName
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string Prefix;
            public short BusType;
            public short BusNumber;
            public Int32 Address;
            [MarshalAs(UnmanagedType.LPStr)]
            public string Path;
        }

        /// <summary>
        /// The same layout rule applies here: FirstSubfeature and Padding are never read in this
        /// code but keep the declared fields in the native order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class Feature
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string Name;
            public int Number;
            public FeatureType Type;
            public int FirstSubfeature;
            public int Padding;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal class Subfeature
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string Name;
            public int Number;
            public SubfeatureType Type;
            public int Mapping;
            public SubfeatureFlags Flags;
        }

        /// <summary>
        /// Chip stays a raw pointer rather than a marshaled copy because sensors_get_value is
        /// called with the library's own chip pointer.
        /// </summary>
        internal struct SensorEntry
        {
            public IntPtr Chip;

            public int Number;

            public TemperatureSensorType SensorType;
        }

        /// <summary>
        /// P/Invoke resolves the native library at the first call, and the constructor makes that
        /// call only on Unix.
        /// </summary>
        [DllImport("libsensors", EntryPoint = "sensors_init")]
        private static extern int SensorsInit(IntPtr input);

        [DllImport("libsensors", EntryPoint = "sensors_cleanup")]
        private static extern void SensorsCleanup();

        /// <summary>
        /// The three enumeration calls share one pattern: number starts at 0, the library advances
        /// it on each call, and a null pointer ends the sequence.
        /// </summary>
        [DllImport("libsensors", EntryPoint = "sensors_get_detected_chips")]
        private static extern IntPtr SensorsGetDetectedChips(IntPtr match, [In, Out] ref int number);

        [DllImport("libsensors", EntryPoint = "sensors_get_features")]
        private static extern IntPtr SensorsGetFeatures(IntPtr chip, [In, Out] ref int number);

        [DllImport("libsensors", EntryPoint = "sensors_get_all_subfeatures")]
        private static extern IntPtr SensorsGetAllSubfeatures(IntPtr chip, IntPtr feature, [In, Out] ref int number);

        /// <summary>
        /// A negative return signals failure, and GetTemperature skips that reading.
        /// </summary>
        [DllImport("libsensors", EntryPoint = "sensors_get_value")]
        private static extern int SensorsGetValue(IntPtr chip, int subfeatureNumber, out double value);

        /// <summary>
        /// Filled only in the constructor and emptied by Release.
        /// </summary>
        private readonly List<SensorEntry> sensors = new List<SensorEntry>();

        private bool initialized;

        public LmSensors()
        {
            // On other platforms initialized stays false, so the object reports no sensor types
            // and every read returns NaN.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // A null input makes the library use its default configuration; any nonzero result
                // counts as failure and leaves the list empty.
                this.initialized = SensorsInit(IntPtr.Zero) == 0;
            }
            if (this.initialized)
            {
                IntPtr y;
                var x = 0;
                while ((y = SensorsGetDetectedChips(IntPtr.Zero, ref x)) != IntPtr.Zero)
                {
                    var chip = (ChipName)Marshal.PtrToStructure(y, typeof(ChipName));

                    TemperatureSensorType? @do;
                    @do = null;
                    // Only these two prefixes are kept, coretemp as Cpu and k10temp as Apu; every
                    // other chip is skipped along with all its features.
                    switch (chip.Prefix)
                    {
                        case "coretemp":
                            @do = TemperatureSensorType.Cpu;
                            break;
                        case "k10temp":
                            @do = TemperatureSensorType.Apu;
                            break;
                    }
                    if (@do != null)
                    {
                        IntPtr @if;
                        var @in = 0;
                        // The feature counter @in restarts at 0 for each chip.
                        while ((@if = SensorsGetFeatures(y, ref @in)) != IntPtr.Zero)
                        {
                            var an = (Feature)Marshal.PtrToStructure(@if, typeof(Feature));
                            if (an.Type == FeatureType.Temp)
                            {
                                IntPtr @as;
                                var @on = 0;
                                // Only TempInput is kept, so limits, alarms and hysteresis values
                                // are never recorded; a chip with four temperature features yields
                                // four entries that share one Chip pointer.
                                while ((@as = SensorsGetAllSubfeatures(y, @if, ref @on)) != IntPtr.Zero)
                                {
                                    var subfeature = (Subfeature)Marshal.PtrToStructure(@as, typeof(Subfeature));
                                    if (subfeature.Type == SubfeatureType.TempInput)
                                    {
                                        sensors.Add(new SensorEntry { Chip = y, Number = subfeature.Number, SensorType = @do.Value });
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        ~LmSensors()
        {
            this.Release();
        }

        public void Dispose()
        {
            this.Release();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The initialized check makes a second Release a no-op, so a repeated Dispose never calls
        /// sensors_cleanup twice; after Dispose, SuppressFinalize also stops the finalizer from
        /// running.
        /// </summary>
        private void Release()
        {
            if (this.initialized)
            {
                // Entries hold pointers that libsensors handed out, so they are discarded in the
                // same step as the cleanup call.
                this.sensors.Clear();
                SensorsCleanup();
                this.initialized = false;
            }
        }

        public IList<TemperatureSensorType> GetSensorTypes()
        {
            // Several entries often share a type, so the set removes duplicates; the returned
            // order follows the set, and no entries give an empty list.
            var e = new HashSet<TemperatureSensorType>();
            for (var i = 0; i < sensors.Count; i++)
            {
                e.Add(sensors[i].SensorType);
            }
            return new List<TemperatureSensorType>(e);
        }

        public double GetTemperature(TemperatureSensorType type)
        {
            if (!this.initialized)
            {
                return Double.NaN;
            }
            // Returns the hottest successful reading among entries of the requested type: readings
            // of 48.0 and 55.5 give 55.5. The result stays NaN when no entry matches or every read
            // fails.
            var x = Double.NaN;
            for (var i = 0; i < this.sensors.Count; i++)
            {
                var @as = this.sensors[i];
                if (@as.SensorType == type)
                {
                    double y;
                    if (SensorsGetValue(@as.Chip, @as.Number, out y) >= 0)
                    {
                        x = Double.IsNaN(x) ? y : Math.Max(x, y);
                    }
                }
            }
            return x;
        }
    }
}
