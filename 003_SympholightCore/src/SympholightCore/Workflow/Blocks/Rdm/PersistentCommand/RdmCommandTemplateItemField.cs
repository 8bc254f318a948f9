using Torverex.Base.Data.Serialization;
using Torverex.Contracts.Internal.RdmCommand;
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;

namespace SympholightCore.Workflow.Blocks.Rdm.PersistentCommand
{
    /// <summary>
    /// This is inteded for use in XML serialization. It defines an <see cref="int"/> item field.
    /// </summary>
    [Serializable]
    public sealed class RdmCommandTemplateItemInt32Field : RdmCommandTemplateItemField<int>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RdmCommandTemplateItemInt32Field"/> class.
        /// </summary>
        public RdmCommandTemplateItemInt32Field() : base() 
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RdmCommandTemplateItemInt32Field"/> class.
        /// </summary>
        /// <param name="displayName">The implementation display name.</param>
        /// <param name="min">The minimum value allowed.</param>
        /// <param name="max">The maximum value allowed.</param>
        /// <param name="description">The implementation description.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="occurrence">Defines if this implementation is optional or mandatory.</param>
        public RdmCommandTemplateItemInt32Field(string displayName, int min, int max, string description, int defaultValue, byte occurrence = 1) : base(displayName, min, max, description, defaultValue, occurrence)
        { }
    }


    /// <summary>
    /// This is inteded for use in XML serialization. It defines an <see cref="uint"/> item field.
    /// </summary>
    [Serializable]
    public sealed class RdmCommandTemplateItemUInt32Field : RdmCommandTemplateItemField<uint>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RdmCommandTemplateItemUInt32Field"/> class.
        /// </summary>
        public RdmCommandTemplateItemUInt32Field() : base()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RdmCommandTemplateItemUInt32Field"/> class.
        /// </summary>
        /// <param name="displayName">The implementation display name.</param>
        /// <param name="min">The minimum value allowed.</param>
        /// <param name="max">The maximum value allowed.</param>
        /// <param name="description">The implementation description.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="occurrence">Defines if this implementation is optional or mandatory.</param>
        public RdmCommandTemplateItemUInt32Field(string displayName, uint min, uint max, string description, uint defaultValue, byte occurrence = 1) : base(displayName, min, max, description, defaultValue, occurrence)
        { }
    }


    /// <summary>
    /// This is inteded for use in XML serialization. It defines an <see cref="short"/> item field.
    /// </summary>
    [Serializable]
    public sealed class RdmCommandTemplateItemInt16Field : RdmCommandTemplateItemField<short>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RdmCommandTemplateItemInt16Field"/> class.
        /// </summary>
        public RdmCommandTemplateItemInt16Field() : base()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RdmCommandTemplateItemInt16Field"/> class.
        /// </summary>
        /// <param name="displayName">The implementation display name.</param>
        /// <param name="min">The minimum value allowed.</param>
        /// <param name="max">The maximum value allowed.</param>
        /// <param name="description">The implementation description.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="occurrence">Defines if this implementation is optional or mandatory.</param>
        public RdmCommandTemplateItemInt16Field(string displayName, short min, short max, string description, short defaultValue, byte occurrence = 1) : base(displayName, min, max, description, defaultValue, occurrence)
        { }
    }


    /// <summary>
    /// This is inteded for use in XML serialization. It defines an <see cref="ushort"/> item field.
    /// </summary>
    [Serializable]
    public sealed class RdmCommandTemplateItemUInt16Field : RdmCommandTemplateItemField<ushort>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RdmCommandTemplateItemUInt16Field"/> class.
        /// </summary>
        public RdmCommandTemplateItemUInt16Field() : base()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RdmCommandTemplateItemUInt16Field"/> class.
        /// </summary>
        /// <param name="displayName">The implementation display name.</param>
        /// <param name="min">The minimum value allowed.</param>
        /// <param name="max">The maximum value allowed.</param>
        /// <param name="description">The implementation description.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="occurrence">Defines if this implementation is optional or mandatory.</param>
        public RdmCommandTemplateItemUInt16Field(string displayName, ushort min, ushort max, string description, ushort defaultValue, byte occurrence = 1) : base(displayName, min, max, description, defaultValue, occurrence)
        { }
    }


    /// <summary>
    /// This is inteded for use in XML serialization. It defines an <see cref="byte"/> item field.
    /// </summary>
    [Serializable]
    public sealed class RdmCommandTemplateItemByteField : RdmCommandTemplateItemField<byte>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RdmCommandTemplateItemByteField"/> class.
        /// </summary>
        public RdmCommandTemplateItemByteField() : base()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RdmCommandTemplateItemByteField"/> class.
        /// </summary>
        /// <param name="displayName">The implementation display name.</param>
        /// <param name="min">The minimum value allowed.</param>
        /// <param name="max">The maximum value allowed.</param>
        /// <param name="description">The implementation description.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="occurrence">Defines if this implementation is optional or mandatory.</param>
        public RdmCommandTemplateItemByteField(string displayName, byte min, byte max, string description, byte defaultValue, byte occurrence = 1) : base(displayName, min, max, description, defaultValue, occurrence)
        { }
    }


    /// <summary>
    /// This is inteded for use in XML serialization. It defines an <see cref="sbyte"/> item field.
    /// </summary>
    [Serializable]
    public sealed class RdmCommandTemplateItemSByteField : RdmCommandTemplateItemField<sbyte>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RdmCommandTemplateItemSByteField"/> class.
        /// </summary>
        public RdmCommandTemplateItemSByteField() : base()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RdmCommandTemplateItemSByteField"/> class.
        /// </summary>
        /// <param name="displayName">The implementation display name.</param>
        /// <param name="min">The minimum value allowed.</param>
        /// <param name="max">The maximum value allowed.</param>
        /// <param name="description">The implementation description.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="occurrence">Defines if this implementation is optional or mandatory.</param>
        public RdmCommandTemplateItemSByteField(string displayName, sbyte min, sbyte max, string description, sbyte defaultValue, byte occurrence = 1) : base(displayName, min, max, description, defaultValue, occurrence)
        { }
    }


    /// <summary>
    /// This is inteded for use in XML serialization. It defines an <see cref="string"/> item field.
    /// </summary>
    [Serializable]
    public sealed class RdmCommandTemplateItemStringField : RdmCommandTemplateItemField<string>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RdmCommandTemplateItemStringField"/> class.
        /// </summary>
        public RdmCommandTemplateItemStringField() : base()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RdmCommandTemplateItemStringField"/> class.
        /// </summary>
        /// <param name="displayName">The implementation display name.</param>
        /// <param name="description">The implementation description.</param>
        /// <param name="occurrence">Defines if this implementation is optional or mandatory.</param>
        public RdmCommandTemplateItemStringField(string displayName, string description, byte occurrence = 1) : base(displayName, null, null, description, string.Empty, occurrence)
        { }
    }


    /// <summary>
    /// This is inteded for use in XML serialization. It defines an <see cref="bool"/> item field.
    /// </summary>
    [Serializable]
    public sealed class RdmCommandTemplateItemBoolField : RdmCommandTemplateItemField<bool>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RdmCommandTemplateItemBoolField"/> class.
        /// </summary>
        public RdmCommandTemplateItemBoolField() : base()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RdmCommandTemplateItemBoolField"/> class.
        /// </summary>
        /// <param name="displayName">The implementation display name.</param>
        /// <param name="description">The implementation description.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="occurrence">Defines if this implementation is optional or mandatory.</param>
        public RdmCommandTemplateItemBoolField(string displayName, string description, bool defaultValue, byte occurrence = 1) : base(displayName, false, true, description, defaultValue, occurrence)
        { }
    }


    /// <summary>
    /// This is inteded for use in XML serialization. It defines an <see cref="DateTime"/> item field.
    /// </summary>
    [Serializable]
    public sealed class RdmCommandTemplateItemDateTimeField : RdmCommandTemplateItemField<DateTime>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RdmCommandTemplateItemDateTimeField"/> class.
        /// </summary>
        public RdmCommandTemplateItemDateTimeField() : base()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RdmCommandTemplateItemDateTimeField"/> class.
        /// </summary>
        /// <param name="displayName">The implementation display name.</param>
        /// <param name="min">The minimum value allowed.</param>
        /// <param name="max">The maximum value allowed.</param>
        /// <param name="description">The implementation description.</param>
        /// <param name="occurrence">Defines if this implementation is optional or mandatory.</param>
        public RdmCommandTemplateItemDateTimeField(string displayName, DateTime min, DateTime max, string description, byte occurrence = 1) : base(displayName, min, max, description, DateTime.Now, occurrence)
        { }
    }


    /// <summary>
    /// This is inteded for use in XML serialization. It defines an <see cref="string"/> item field.
    /// </summary>
    [Serializable]
    public sealed class RdmCommandTemplateItemBitfield : RdmCommandTemplateItemField<string>
    {
        /// <summary>
        /// Holds the parsed bits behind the Default text. The text form is produced from it on each
        /// read, so this field is the one source of the default.
        /// </summary>
        private BitArray _defaultValueInternal;


        /// <summary>
        /// Initializes a new instance of the <see cref="RdmCommandTemplateItemBitfield"/> class.
        /// </summary>
        public RdmCommandTemplateItemBitfield() : base()
        {
            // Starts with an empty bit set so Default can be read or assigned on an object made by
            // the XML serializer. Without it, the getter and the parser would get a null array.
            _defaultValueInternal = new BitArray(0);
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="RdmCommandTemplateItemBitfield"/> class.
        /// </summary>
        /// <param name="defaultValue">The default <see cref="BitArray"/> value.</param>
        public RdmCommandTemplateItemBitfield(BitArray defaultValue)
        {
            // The given array is stored as is, not copied, so changes made later by the caller
            // show up in Default. This constructor does not call the base constructor that takes a
            // display name, range and description, so those keep their parameterless defaults.
            _defaultValueInternal = defaultValue;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="RdmCommandTemplateItemBitfield"/> class.
        /// </summary>
        /// <param name="displayName">The implementation display name.</param>
        /// <param name="description">The implementation description.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="occurrence">Defines if this implementation is optional or mandatory.</param>
        public RdmCommandTemplateItemBitfield(string displayName, string description, string defaultValue, byte occurrence = 1) : base(displayName, null, null, description, defaultValue, occurrence)
        {
            // The base constructor has already run, so _defaultValueInternal is still null here
            // and is passed to the parser as the current value. The parsed result replaces it, and
            // text that cannot be parsed stops construction with an ArgumentException.
            if (!BitArraySerializer.Instance.ParseTextValue(defaultValue, true, _defaultValueInternal, out _defaultValueInternal))
                throw new ArgumentException("Could not parse default value.");
        }


        /// <summary>
        /// The bitfield default value.
        /// </summary>
        [XmlAttribute]
        public string Default
        {
            // Builds the text form from the current bit set each time, so a change made through
            // DefaultValueInternal shows up here and in the serialized attribute.
            get => BitArraySerializer.Instance.GetTextValue(_defaultValueInternal);
            // The XML serializer calls this setter when it reads the attribute. Text that cannot
            // be parsed throws, so a bad attribute makes the load fail instead of keeping a stale
            // default.
            set
            {
                // The current bit set is passed into the parse along with the text, and the field
                // is overwritten by the out result. The field must be non-null before this runs,
                // which the parameterless constructor ensures.
                if (!BitArraySerializer.Instance.ParseTextValue(value, true, _defaultValueInternal, out _defaultValueInternal))
                    throw new ArgumentException("Could not parse default value.");
            }
        }


        /// <summary>
        /// The bitfield default value.
        /// </summary>
        [XmlIgnore]
        internal BitArray DefaultValueInternal
        {
            // Returns the live array, not a copy. Changing bits through it changes what Default
            // returns.
            get => _defaultValueInternal;
            // Accepts null without a check. A later read of Default would then pass null to
            // GetTextValue.
            set => _defaultValueInternal = value;
        }
    }
}
