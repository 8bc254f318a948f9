/*
 * Immutable pair of a stored string value and its type name, compared by both fields.
 * ValueBlockEditableCache uses this equality to skip writes that would not change an entry.
 */
using System;

namespace SympholightCore.Cache.ValueBlock
{
    internal class ValueBlockCacheEntry : IEquatable<ValueBlockCacheEntry>
    {
        private readonly string entryValue;

        private readonly string entryValueType;

        public ValueBlockCacheEntry(string value, string valueType)
        {
            entryValue = value;
            entryValueType = valueType;
        }

        public string Value => entryValue;

        public string ValueType => entryValueType;

        public override bool Equals(object obj)
        {
            // Requires the exact same runtime type, so an instance of a derived class never equals
            // a base instance.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            ValueBlockCacheEntry e = (ValueBlockCacheEntry)obj;
            if (ValueType != e.ValueType)
            {
                return false;
            }
            // String equality here is ordinal and case-sensitive, and two null values count as
            // equal.
            return Value == e.Value;
        }

        public bool Equals(ValueBlockCacheEntry other)
        {
            if ((object)other == null)
            {
                return false;
            }
            if ((object)this == other)
            {
                return true;
            }
            return string.Equals(Value, other.Value) && string.Equals(ValueType, other.ValueType);
        }

        public override int GetHashCode()
        {
            // Both fields feed the hash with null counted as 0, so entries that are equal always
            // hash alike; multiplying by 397 before the XOR keeps swapped value and type strings
            // from giving the same hash.
            return ((Value != null) ? Value.GetHashCode() : 0) * 397 ^ ((ValueType != null) ? ValueType.GetHashCode() : 0);
        }

        public static bool operator ==(ValueBlockCacheEntry left, ValueBlockCacheEntry right)
        {
            // object.Equals treats two nulls as equal and one null as unequal before calling the
            // overridden Equals.
            return object.Equals(left, right);
        }

        public static bool operator !=(ValueBlockCacheEntry left, ValueBlockCacheEntry right)
        {
            return !object.Equals(left, right);
        }
    }
}
