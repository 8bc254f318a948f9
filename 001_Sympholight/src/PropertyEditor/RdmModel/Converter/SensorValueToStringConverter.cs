/*
 * Formats raw integer sensor readings as scaled text with a unit suffix for a property grid, and
 * parses such text back into the property's integer type. The constructor resolves the sensor
 * prefix once into a multiplier, a numeric format string and a suffix. ConvertTo multiplies by the
 * multiplier and appends the suffix, and ConvertFrom divides by it. Integer values pass to and
 * from double through the delegate pairs in s_ConversionLookupTable, and only the types listed
 * there count as supported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using Torverex.Devices.Rdm.Enum;

namespace Sympholight.PropertyEditor.RdmModel.Converter
{
    public class SensorValueToStringConverter : TypeConverter, ITypeChangingConverter
    {
        private readonly RdmSensorUnit mUnit;
        private readonly bool mPercentOverride;
        /// <summary>
        /// Multiplier from the raw value to the displayed number, for example 0.001 for Milli.
        /// ConvertFrom divides by it to undo the display scaling, and every branch of
        /// GetConversionValues sets it to a nonzero value.
        /// </summary>
        private readonly double mValueOffset;
        private readonly string mFormattingString;
        private readonly string mSuffixString;

        /// <summary>
        /// Lookup is by exact runtime type, so long, ulong, double and enum values are not
        /// supported and go to the base TypeConverter. On the way back, Convert rounds a double to
        /// the nearest integer, with halves going to the even neighbour. It throws
        /// OverflowException when the value is outside the target type's range, for example a
        /// negative number for a ushort property.
        /// </summary>
        private static readonly Dictionary<Type, ValueConvertHelperFunctions> s_ConversionLookupTable =
            new Dictionary<Type, ValueConvertHelperFunctions>()
            {
                { typeof(sbyte) ,   new ValueConvertHelperFunctions(a => Convert.ToDouble((sbyte)a),   a => Convert.ToSByte(a) )},
                { typeof(int),      new ValueConvertHelperFunctions(a => Convert.ToDouble((int)a),      a => Convert.ToInt32(a) )},
                { typeof(short),    new ValueConvertHelperFunctions(a => Convert.ToDouble((short)a),    a => Convert.ToInt16(a) )},
                { typeof(byte),     new ValueConvertHelperFunctions(a => Convert.ToDouble((byte)a),     a => Convert.ToByte(a))},
                { typeof(uint),     new ValueConvertHelperFunctions(a => Convert.ToDouble((uint)a),     a => Convert.ToUInt32(a))},
                { typeof(ushort),   new ValueConvertHelperFunctions(a => Convert.ToDouble((ushort)a),   a => Convert.ToUInt16(a))}, 
                //in theory, this can be extended to all types that can be converted to double, including some custom types 
            };

        public SensorValueToStringConverter(RdmSensorUnit unit, RdmSensorPrefix prefix, bool percentOverride = false)
        {
            mUnit = unit;
            mPercentOverride = percentOverride;
            // mUnit and mPercentOverride must be set before this call, because GetConversionValues
            // reads both of them.
            GetConversionValues(prefix, out mValueOffset, out mFormattingString, out mSuffixString);
        }

        public bool IsPercentOverride
        {
            get { return mPercentOverride; }
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || IsSupportedType(sourceType);
        }


        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && IsSupportedType(value.GetType()))
            {
                // Example with prefix Milli and a unit other than Celsius: raw 1234 times 0.001
                // gives 1.234, which the "0.###" format turns into "1.234" before the suffix is
                // appended.
                double dvalue = ToDouble(value) * mValueOffset;
                string ret = dvalue.ToString(mFormattingString, CultureInfo.InvariantCulture);
                if (!string.IsNullOrEmpty(mSuffixString))
                {
                    ret += mSuffixString;
                }
                return ret;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string svalue = value as string;
            if (svalue != null)
            {
                // The target integer type comes from the property being edited, not from the text,
                // so the parsed number is converted into that property's type.
                Type propertyType = context.PropertyDescriptor?.PropertyType;
                if (IsSupportedType(propertyType))
                {
                    // Only the first number in the text is used: an optional minus sign, digits
                    // and an optional decimal fraction. Unit text around it is ignored, so "1.234
                    // V" yields "1.234". Exponent forms are not matched.
                    string numericPart = Regex.Match(svalue, @"-?[0-9]+(\.[0-9]+)?").Value;
                    if (!string.IsNullOrEmpty(numericPart) &&
                        double.TryParse(numericPart, NumberStyles.Float, CultureInfo.InvariantCulture, out double doubleVal))
                    {
                        // Reverses the display scaling: 1.234 divided by 0.001 gives about 1234,
                        // which FromDouble then rounds to exactly 1234 through Convert.
                        doubleVal = doubleVal / mValueOffset;
                        return FromDouble(doubleVal, propertyType);
                    }
                }
            }

            // Text with no number, non-string input and unsupported property types all go to the
            // base TypeConverter.
            return base.ConvertFrom(context, culture, value);
        }

        //
        // ITypeChangingConverter implementation
        //
        public Type GetOutboundType()
        {
            return typeof(string);
        }

        public Type GetInboundType()
        {
            throw new NotSupportedException();
        }

        private static bool IsSupportedType(Type type)
        {
            return s_ConversionLookupTable.ContainsKey(type);
        }

        private static double ToDouble(object value)
        {
            // ConvertTo checks IsSupportedType before it calls this method, so this throw is not
            // reached from there.
            if (value == null || !s_ConversionLookupTable.TryGetValue(value.GetType(), out ValueConvertHelperFunctions help))
            {
                throw new ArithmeticException("Unsupported");
            }
            return help.ToDouble(value);
        }

        private static object FromDouble(double value, Type type)
        {
            if (!s_ConversionLookupTable.TryGetValue(type, out ValueConvertHelperFunctions help))
            {
                throw new ArithmeticException("Unsupported");
            }
            return help.FromDouble(value);
        }

        /// <summary>
        /// Starts from the unit's label ("%" instead when the percent override is set and the unit
        /// is None), a two-decimal format and a multiplier of 1. The unit and the prefix may then
        /// replace any of these. The suffix is the text of the prefix that remains, followed by the
        /// unit label.
        /// </summary>
        private void GetConversionValues(RdmSensorPrefix prefix, out double valueOffset, out string formattingString, out string suffixString)
        {
            string unitName = IsPercentOverride && (mUnit == RdmSensorUnit.None) ?
                "%" :
                RdmSensorUnitLookupTable.GetUnitName(mUnit);
            formattingString = "0.##";
            valueOffset = 1.0;
            RdmSensorPrefix outputPrefix = prefix;
            // Ampere readings use their own prefix members. These are mapped onto general
            // prefixes, mostly with the unit label "A".
            if (mUnit == RdmSensorUnit.Ampere)
            {
                if (outputPrefix >= RdmSensorPrefix.Mega && outputPrefix <= RdmSensorPrefix.Pico)
                {
                    unitName = "A";
                    // The resulting prefix is the member whose byte value equals this prefix's
                    // value minus that of Ampere.
                    outputPrefix = (RdmSensorPrefix)((byte)outputPrefix - (byte)RdmSensorPrefix.Ampere);
                }
                else if (outputPrefix == RdmSensorPrefix.Milliampere)
                {
                    unitName = "A";
                    outputPrefix = RdmSensorPrefix.None;
                }
                else if (outputPrefix == RdmSensorPrefix.Microampere)
                {
                    unitName = "A";
                    outputPrefix = RdmSensorPrefix.None;
                    // Raw counts are scaled down by a million for display with no prefix.
                    // Parsing divides by the same factor.
                    formattingString = "0.######";
                    valueOffset = 0.000001;
                }
                else if (outputPrefix == RdmSensorPrefix.Amp)
                {
                    unitName = "A";
                    outputPrefix = RdmSensorPrefix.Milliampere;
                    // Amp readings are shown in milliamperes: a raw 2 becomes 2000, with the
                    // milliampere prefix text before "A".
                    valueOffset = 1000.0;
                }
                else if (outputPrefix == RdmSensorPrefix.Kilowatt)
                {
                    valueOffset = 1000.0;
                    outputPrefix = RdmSensorPrefix.Watt;

                }
                else if (outputPrefix == RdmSensorPrefix.Decibell)
                {
                    unitName = "dBv";
                    outputPrefix = RdmSensorPrefix.None;
                }
                else if (outputPrefix >= RdmSensorPrefix.Deci && outputPrefix <= RdmSensorPrefix.Femto)
                {
                    unitName = "dBv";
                    outputPrefix = (RdmSensorPrefix)((byte)outputPrefix - (byte)RdmSensorPrefix.Decibell);
                }
            }
            else
            {
                // For the other units these prefixes are folded into the number, and the prefix
                // becomes None, so they add no prefix text to the suffix.
                switch (outputPrefix)
                {
                    case RdmSensorPrefix.CentiDegree:
                        // For Celsius the CentiDegree and Milli prefixes stay in the suffix and
                        // the value is left unscaled.
                        if (mUnit != RdmSensorUnit.Celsius)
                        {
                            formattingString = "0.#";
                            valueOffset = 0.1;
                            outputPrefix = RdmSensorPrefix.None;
                        }
                        break;
                    case RdmSensorPrefix.Deci:
                        formattingString = "0.#";
                        valueOffset = 0.1;
                        outputPrefix = RdmSensorPrefix.None;
                        break;
                    case RdmSensorPrefix.Milli:
                        if (mUnit != RdmSensorUnit.Celsius)
                        {
                            formattingString = "0.###";
                            valueOffset = 0.001;
                            outputPrefix = RdmSensorPrefix.None;
                        }
                        break;
                    case RdmSensorPrefix.Micro:
                        formattingString = "0.######";
                        // For example a raw 5 is shown as 0.000005, with up to six decimals.
                        valueOffset = 0.000001;
                        outputPrefix = RdmSensorPrefix.None;
                        break;
                }
            }

            suffixString = outputPrefix.ToDescription().Prefix + unitName;
        }
    }
}
