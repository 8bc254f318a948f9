using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace Sympholight.PropertyEditor.SystemModel
{
    /// <summary>
    /// Offers a fixed list of texts (e.g. the serial ports found) as the choices of a text value;
    /// other text can still be typed.
    /// </summary>
    public class StringCollectionConverter : StringConverter
    {
        private readonly List<string> _values;

        public StringCollectionConverter(IEnumerable<string> values)
        {
            _values = values == null ? new List<string>() : new List<string>(values);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(_values);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return false;
        }
    }
}
