/*
 * Holds a pair of delegates that convert one boxed numeric type to double and back.
 * SensorValueToStringConverter keeps one such pair for each type it supports.
 */
using System;

namespace Sympholight.PropertyEditor.RdmModel.Converter
{
    /// <summary>
    /// Delegate collection for converting type to double and back
    /// </summary>
    public class ValueConvertHelperFunctions
    {
        Func<object, double> m_ToDouble;
        Func<double, object> m_FromDouble;

        /// <summary>
        /// Neither delegate is checked for null here.
        /// </summary>
        public ValueConvertHelperFunctions(Func<object, double> toDouble, Func<double, object> fromDouble)
        {
            m_ToDouble = toDouble;
            m_FromDouble = fromDouble;
        }

        public Func<object, double> ToDouble { get { return m_ToDouble; } }

        public Func<double, object> FromDouble { get { return m_FromDouble; } }
    }
}
