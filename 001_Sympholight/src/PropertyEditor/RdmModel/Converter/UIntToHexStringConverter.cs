/*
 * Shows a uint property as its decimal value followed by its hexadecimal form, and reads back the
 * number written inside the parentheses.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Sympholight.PropertyEditor.RdmModel.Converter
{
    public class UIntToHexStringConverter : TypeConverter, ITypeChangingConverter
    {
        public UIntToHexStringConverter()
        { }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                string str = (string)value;
                // Uses the first "(" and the last ")", so any decimal text before the parentheses
                // is ignored when parsing.
                int openingParenIdx = str.IndexOf("(");
                int closingParenIdx = str.LastIndexOf(")");
                if (openingParenIdx != -1 && closingParenIdx != -1)
                {
                    // Convert throws FormatException or OverflowException when the text between
                    // the parentheses is not a valid uint.
                    str = str.Substring(openingParenIdx + 1, closingParenIdx - (openingParenIdx + 1));
                    // Text starting with "0x" is read as hex, and a bare decimal between the
                    // parentheses parses. Text without both parentheses gives null.
                    return str.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                        ? Convert.ToUInt32(str, 16)
                        : Convert.ToUInt32(str);
                }
            }
            return null;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // For example 255 becomes "255 (0xFF)". ConvertFrom reads that back as 255, because
            // Convert.ToUInt32 with base 16 accepts the "0x" prefix.
            return string.Format("{0} (0x{0:X})", value);
        }

        public Type GetOutboundType()
        {
            return typeof(string);
        }

        public Type GetInboundType()
        {
            return typeof(uint);
        }
    }
}
