using System.Collections.Generic;
using System.Globalization;
using Torverex.Base.Data.Serialization;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.DataTypes
{
    /// <summary>
    /// A plain text block type. Every .NET type converts to it: IConvertible values use the
    /// invariant culture and everything else uses its own ToString.
    /// </summary>
    sealed class StringBlockDataType : SerializerBlockDataTypeBase<string>
    {
        StringBlockDataType()
            : base(DataTypeIdentifiers.StringBlockDataType, false, StringSerializer.Instance)
        {
        }

        public static StringBlockDataType Instance = new StringBlockDataType();

        protected override bool CanConvert(System.Type type)
        {
            return true;
        }

        protected override string ConvertRuntime<T>(T value)
        {
            // The invariant culture makes numbers and dates format the same regardless of machine
            // locale, for example 1.5 rather than "1,5".
            if (value is System.IConvertible)
            {
                return ((System.IConvertible)value).ToString(CultureInfo.InvariantCulture);
            }

            return value.ToString();
        }

        /// <summary>
        /// This method creates a block data property that can be used while a model is loaded for design time and whose type is the string block data type
        /// </summary>
        /// <param name="owner">The owner of the block property that is to be created</param>
        /// <param name="description">A descriptor that was used at build time to create the runtime block property</param>
        /// <returns>A design time property of the string block data type</returns>
        public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            var typedDescription = (BlockPropertyDescriptor<string, string>)description;
            return new A.StringDesignTimeBlockProperty(typedDescription, owner, typedDescription.InitialValue);
        }

        /// <summary>
        /// This method creates a design time data port of the string block data type
        /// </summary>
        /// <param name="owner">A block that may need the port and will own it</param>
        /// <param name="description">A port descriptor that describes the port to be created</param>
        /// <returns>A design time data port</returns>
        public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
        {
            return new A.ValueDesignTimeDataPort((DataPortDescriptor)description, owner);
        }

        /// <summary>
        /// This method creates a runtime block port that is of the string block data type
        /// </summary>
        /// <param name="owner">The block that owns the port</param>
        /// <param name="portDescriptor">A properly descriptor to be used when creating the instance</param>
        /// <param name="portAttributes">Port attributes that specify runtime behaviour</param>
        /// <returns>A runtime port that is of the string block data type</returns>
        public override RuntimePort CreateRuntimeInstance(RuntimeBlock owner, IPortDescriptor portDescriptor, IPortAttribute[] portAttributes)
        {
            return new RuntimeDataPort<string>(owner, (DataPortDescriptor)portDescriptor, this, portAttributes);
        }

        /// <summary>
        /// This method creates a runtime block property that is of the string block data type
        /// </summary>
        /// <param name="owner">The block that owns the property</param>
        /// <param name="propertyDescriptor">A property descriptor that specifies naming, attributes and the type of the property as well as the initial value</param>
        /// <returns>A runtime property of the string block data type</returns>
        public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock owner, BlockPropertyDescriptor propertyDescriptor)
        {
            var typedDescription = (BlockPropertyDescriptor<string, string>)propertyDescriptor;
            return new Engine.StringBlockProperty(owner, typedDescription, typedDescription.InitialValue);
        }

        /// <summary>
        /// This method converts a designer property descriptor to a runtime property descriptor and is used during compilation of a model
        /// </summary>
        /// <param name="propertyDescriptor">A property descriptor that can be used during design</param>
        /// <returns>A property descriptor that can be used at runtime</returns>
        public override BlockPropertyDescriptor CreateConvertedDescriptor(BlockPropertyDescriptor propertyDescriptor)
        {
            // The runtime descriptor lists the property's declared type in place of this
            // design-time string type. For example, {String, X} with Type Y becomes {X, Y}. The
            // HashSet also drops duplicates.
            var dataTypes = propertyDescriptor.DataTypes != null ? new HashSet<IBlockDataType>(propertyDescriptor.DataTypes) : new HashSet<IBlockDataType>();
            dataTypes.Remove(Instance);
            dataTypes.Add(propertyDescriptor.Type);

            // The design-time initial value is discarded. Runtime starts from an empty string, or
            // from the range text when a range attribute exists.
            var initialValue = string.Empty;

            var attr = (BlockPropertyValueRangeAttribute)propertyDescriptor.GetAttribute(BlockPropertyValueRangeAttribute.AttributeID);
            if (attr != null)
            {
                // The range Min and Max are converted to text with the invariant culture, so a
                // numeric range such as [0, 10] becomes ["0", "10"].
                initialValue = Clamp(initialValue, System.Convert.ToString(attr.Min, CultureInfo.InvariantCulture), System.Convert.ToString(attr.Max, CultureInfo.InvariantCulture));
            }

            var runtimeDescriptor = new StringBlockPropertyDescriptor(
                propertyDescriptor.Identifier,
                propertyDescriptor.DisplayName,
                initialValue,
                propertyDescriptor.Access,
                propertyDescriptor.Description,
                propertyDescriptor.Category,
                System.Linq.Enumerable.ToArray(dataTypes));

            // All design-time attributes, including the range, carry over to the runtime
            // descriptor.
            runtimeDescriptor.SetAttributes(propertyDescriptor.GetAttributes());

            return runtimeDescriptor;
        }
    }


}
