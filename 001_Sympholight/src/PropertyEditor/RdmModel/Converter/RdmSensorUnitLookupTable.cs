/*
 * Maps each RDM sensor unit to its localized unit label for display. The static constructor fills
 * the table once, and GetUnitName then only reads it. Units that have no entry fall back to the
 * Other label.
 */
using System.Collections.Generic;
using Torverex.Devices.Rdm.Enum;

namespace Sympholight.PropertyEditor.RdmModel.Converter
{
    public static class RdmSensorUnitLookupTable
    {
        /// <summary>
        /// Written only by the static constructor; every later access is a read through
        /// GetUnitName.
        /// </summary>
        private static readonly Dictionary<RdmSensorUnit, string> s_RdmSensorUnitMap;

        /// <summary>
        /// Runs once, before the class is first used. Dictionary.Add throws on a duplicate key, so
        /// listing a unit twice makes the type initializer fail, and every later use of this class
        /// then throws TypeInitializationException.
        /// </summary>
        static RdmSensorUnitLookupTable()
        {
            s_RdmSensorUnitMap = new Dictionary<RdmSensorUnit, string>();
            // None maps to an empty string, so a unitless value gets no unit text at all rather
            // than the Other label.
            s_RdmSensorUnitMap.Add(RdmSensorUnit.None,                   "");
            s_RdmSensorUnitMap.Add(RdmSensorUnit.Celsius,                RdmSensorResources.Celsius);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.Volt,                   RdmSensorResources.Volt);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.VoltAcPeak,             RdmSensorResources.VoltAcPeak);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.VoltAcRms,              RdmSensorResources.VoltAcRms);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.Ampere,                 RdmSensorResources.Ampere);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.AmpereAcPeak,           RdmSensorResources.AmpereAcPeak);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.AmpereAcRms,            RdmSensorResources.AmpereAcRms);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.Hertz,                  RdmSensorResources.Hertz);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.Ohm,                    RdmSensorResources.Ohm);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.Watt,                   RdmSensorResources.Watt);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.Kilogram,               RdmSensorResources.Kilogram);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.Meter,                  RdmSensorResources.Meter);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.SquareMeter,            RdmSensorResources.SquareMeter);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.CubicMeter,             RdmSensorResources.CubicMeter);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.KilogramPerCubicMeter,  RdmSensorResources.KilogramPerCubicMeter);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.MetersPerSecond,        RdmSensorResources.MetersPerSecond);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.MetersPerSecondSquared, RdmSensorResources.MetersPerSecondSquared);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.Newton,                 RdmSensorResources.Newton);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.Joule,                  RdmSensorResources.Joule);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.Pascal,                 RdmSensorResources.Pascal);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.Second,                 RdmSensorResources.Second);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.Degree,                 RdmSensorResources.Degree);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.Steradian,              RdmSensorResources.Steradian);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.Candela,                RdmSensorResources.Candela);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.Lumen,                  RdmSensorResources.Lumen);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.Lux,                    RdmSensorResources.Lux);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.Ire,                    RdmSensorResources.Ire);
            s_RdmSensorUnitMap.Add(RdmSensorUnit.Byte,                   RdmSensorResources.Byte);
        }

        public static string GetUnitName(RdmSensorUnit sensorUnit)
        {
            // A unit with no entry, such as a number cast to RdmSensorUnit that is not listed
            // above, returns RdmSensorResources.Other instead of throwing.
            if (!s_RdmSensorUnitMap.TryGetValue(sensorUnit, out string str))
                return RdmSensorResources.Other;
            else
                return str;
        }
    }
}
