/*
 * Immutable metadata for one property: identifier, value type, access class, description,
 * category, display name and an optional TypeConverter. The identifier is the key: the hash code
 * uses it alone, and equality also requires matching value type and access class. DisplayName
 * falls back to the identifier when no display name was given.
 */
using Torverex.Devices.Rdm.Enum;
using System;
using System.ComponentModel;

namespace Sympholight.PropertyEditor.RdmModel.Properties
{
    public abstract class RdmPropertyDescriptorBase
    {
        public TypeConverter Converter { get; }

        private readonly string _displayName;

        protected RdmPropertyDescriptorBase(
            string identifier,
            Type valueType,
            RdmAccessibilityClass propertyAccess,
            string description,
            string displayName,
            string category,
            TypeConverter converter=null)
        {
            // The identifier is required because hashing, equality and the display-name fallback
            // all use it.
            if (identifier == null)
            {
                throw new ArgumentNullException("identifier");
            }

            this.Identifier = identifier;
            this.ValueType = valueType;
            this.PropertyAccess = propertyAccess;
            this.Description = description;
            this.Category = category;
            this.Converter = converter;
            this._displayName = displayName;
        }

        public string Category { get; }

        public string DisplayName
        {
            get
            {
                // A null or empty display name yields the identifier, so "Speed" with no display
                // name shows as "Speed".
                if (string.IsNullOrEmpty(_displayName))
                {
                    return this.Identifier;
                }
                return this._displayName;
            }
        }

        /// <summary>
        /// symbolic name of parameter
        /// </summary>
        public string Identifier { get; }

        public Type ValueType { get; }

        /// <summary>
        /// access to parameter
        /// </summary>
        public RdmAccessibilityClass PropertyAccess { get; }

        /// <summary>
        /// description of parameter
        /// </summary>
        public string Description { get; private set; }

        public override int GetHashCode()
        {
            return Identifier.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Any subclass instance can match here, since only the base fields are compared.
            RdmPropertyDescriptorBase o = obj as RdmPropertyDescriptorBase;
            if (o == null)
            {
                return false;
            }
            // Description, category, display name and converter are ignored, so descriptors
            // differing only in those compare equal.
            return Identifier.Equals(o.Identifier)
                    && (ValueType == o.ValueType)
                    && (PropertyAccess == o.PropertyAccess);
        }


        public override string ToString()
        {
            // For example, an Int16 descriptor "Level" prints as "Int16 Level".
            return this.ValueType.Name + " " + this.Identifier;
        }
    }
}
