/*
 * Descriptor for a typed property that fixes ValueType to TValueType and adds an initial value and
 * an optional range. Equality extends the base rule with the initial value, while the hash code
 * stays on the identifier alone, so equal descriptors still hash alike.
 */
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Logic;
using System.ComponentModel;

namespace Sympholight.PropertyEditor.RdmModel.Properties
{
    public sealed class RdmGenericPropertyDescriptor<TValueType> : RdmPropertyDescriptorBase
    {
        public RdmGenericPropertyDescriptor(
            string identifier,  
            RdmAccessibilityClass propertyAccess, 
            string description = null,
            string displayName=null,
            string category=null,
            TValueType initialValue = default(TValueType),
            TypeConverter converter = null,
            RdmPropertyRangeAttribute range = null)
            : base(identifier,typeof(TValueType),propertyAccess,description,displayName,category, converter)
        {
            this.InitialValue = initialValue;
            this.RangeAttribute = range;
        }



        public TValueType InitialValue { get; }

        /// <summary>
        /// A public, writable field that takes no part in equality or hashing.
        /// </summary>
        public RdmPropertyRangeAttribute RangeAttribute;

        public override int GetHashCode()
        {
            return Identifier.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // A descriptor with a different type argument fails this cast and compares unequal.
            RdmGenericPropertyDescriptor<TValueType> o = obj as RdmGenericPropertyDescriptor<TValueType>;
            if (o == null)
            {
                return false;
            }

            // For example, two descriptors "x" with the same type and access class but initial
            // values 0 and 5 are unequal, yet they share a hash code. object.Equals treats two
            // null initial values as equal.
            bool isEqual = (Identifier.Equals(o.Identifier))
                    && (ValueType == o.ValueType)
                    && (PropertyAccess == o.PropertyAccess)
                    && (object.Equals(InitialValue, o.InitialValue));

            return isEqual;
        }
    }
}
