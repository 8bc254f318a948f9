/*
 * Edits a property through a dictionary, supplied by the caller, that maps each key to a
 * description. The grid shows the descriptions as its pick list. ConvertTo looks a key up to get
 * its text, and ConvertFrom searches the descriptions to find the key again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace Sympholight.PropertyEditor.RdmModel.Converter
{
    public class ValueToDescriptionDictionaryConverter<TKeyType> : TypeConverter, ITypeChangingConverter
    {

        private readonly Dictionary<TKeyType, string> m_descriptionDictionary;

        public ValueToDescriptionDictionaryConverter(Dictionary<TKeyType, string> descriptionDictionary)
        {
            // Keeps the caller's dictionary instance, so later changes to that dictionary show up
            // in lookups and in the standard values.
            m_descriptionDictionary = descriptionDictionary;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string description = value as string;
            if (description == null)
            {
                return null;
            }

            // Linear search over the entries. If two keys share a description, the first one met
            // in the dictionary's enumeration order wins. Unknown text gives null.
            foreach (KeyValuePair<TKeyType, string> pair in m_descriptionDictionary)
            {
                if (pair.Value == description)
                {
                    return pair.Key;
                }
            }

            return null;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Needs the exact runtime type TKeyType. A value of any other type, or a key with no
            // entry, gives an empty string.
            if (value.GetType() == typeof(TKeyType))
            {
                TKeyType enumValue = (TKeyType)value;
                if (m_descriptionDictionary.TryGetValue(enumValue, out string description))
                {
                    return description;
                }
                else if(typeof(TKeyType) == typeof(string) && m_descriptionDictionary.ContainsValue((string)value)) //in case of value type is sting we are here, because no matching item in the dictionary found, which is kind of valid
                {
                    // When TKeyType is string and the value is itself one of the descriptions,
                    // that text is returned unchanged.
                    return value;
                }
            }
            return "";
        }

        public Type GetOutboundType()
        {
            return typeof(string);
        }

        public Type GetInboundType()
        {
            return typeof(TKeyType);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The pick list is the dictionary's descriptions, in the dictionary's enumeration
            // order.
            return new StandardValuesCollection(m_descriptionDictionary.Values);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(TKeyType);
        }
    }
}
