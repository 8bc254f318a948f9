/*
 * Describes the 64-bit integer value type to the workflow model. It builds design-time and runtime
 * ports and properties for long values, decides which source types can become a long and how, and
 * rebuilds a property descriptor as a long property. The shared Instance is what
 * CreateConvertedDescriptor takes out of a descriptor's allowed-type list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base.Data;
namespace A
{
    internal sealed class Int64BlockDataType : ValueTypeBlockDataType<long>
    {
        private Int64BlockDataType() : base(OPS.K(11867), true, Torverex.Base.Data.Serialization.LongSerializer.Instance)
        {
        }

        /// <summary>
        /// Shared singleton; the constructor is private, so the class's own code creates no other
        /// instance.
        /// </summary>
        public static Int64BlockDataType Instance = new Int64BlockDataType();
        public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
        {
            return new ValueDesignTimeDataPort((DataPortDescriptor)description, owner);
        }

        public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            // The cast throws InvalidCastException unless the descriptor is a
            // BlockPropertyDescriptor<long, long>, so callers must pass a descriptor built for
            // this type.
            global::SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<long, long> typedDescription = (global::SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<long, long>)description;
            return new Int64DesignTimeBlockProperty(typedDescription, owner, typedDescription.InitialValue);
        }

        protected override bool CheckCanConvert(Type type)
        {
            // Enums pass because their BaseType is Enum, so any enum type qualifies. Strings are
            // accepted as well.
            return type == typeof(int) || type == typeof(float) || type == typeof(double) || type == typeof(DateTime) || type.BaseType == typeof(Enum) || type == typeof(string);
        }

        protected override long DoConvert<TValue>(TValue value)
        {
            // DateTime ticks are 100-nanosecond units, so dividing by 10000 gives milliseconds;
            // for example, 25,000 ticks become 2.
            if (value is DateTime) {
                // Boxing through object is needed because a generic TValue cannot be cast straight
                // to DateTime.
                object boxed = value;
                return Convert.ToInt64(((DateTime)boxed).Ticks / 10000L);
            }
            // Convert.ToInt64 rounds float and double to the nearest integer with ties to even, so
            // 2.5 gives 2 and 3.5 gives 4. It parses strings with the current culture and throws
            // on overflow or unreadable text.
            return Convert.ToInt64((object)value);
        }

        public override RuntimePort CreateRuntimeInstance(RuntimeBlock block, IPortDescriptor descriptor, IPortAttribute[] attributes)
        {
            return new RuntimeDataPort<long>(block, (DataPortDescriptor)descriptor, this, attributes);
        }

        public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock block, BlockPropertyDescriptor descriptor)
        {
            var typedDescriptor = (global::SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<long, long>)descriptor;
            return new SympholightCore.Workflow.Engine.Int64BlockProperty(block, typedDescriptor, typedDescriptor.InitialValue);
        }

        public override BlockPropertyDescriptor CreateConvertedDescriptor(BlockPropertyDescriptor description)
        {
            // Copies the allowed types, or starts an empty set when DataTypes is null, then swaps
            // this type for the descriptor's own Type so the converted property still lists its
            // source type.
            var dataTypes = description.DataTypes != null ? new HashSet<IBlockDataType>(description.DataTypes) : new HashSet<IBlockDataType>();
            dataTypes.Remove(Instance);
            dataTypes.Add(description.Type);
            // The default starts at zero and is clamped into any declared range; for a range of
            // [5,10] it becomes 5, and for [-10,-5] it becomes -5.
            long initialValue = 0L;
            var range = (BlockPropertyValueRangeAttribute)description.GetAttribute(BlockPropertyValueRangeAttribute.AttributeID);
            if (range != null) {
                initialValue = Clamp(initialValue, Convert.ToInt64(range.Min, System.Globalization.CultureInfo.InvariantCulture), Convert.ToInt64(range.Max, System.Globalization.CultureInfo.InvariantCulture));
            }
            var result = new Int64BlockPropertyDescriptor(description.Identifier, description.DisplayName, initialValue, description.Access, description.Description, description.Category, dataTypes.ToArray());
            // The attributes, including the range, carry over to the new descriptor.
            result.SetAttributes(description.GetAttributes());
            return result;
        }
    } // class
} // ns
