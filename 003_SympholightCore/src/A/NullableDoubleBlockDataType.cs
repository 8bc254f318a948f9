/*
 * Describes the nullable double type for the workflow model. It builds design-time and runtime
 * ports and properties for double? values and converts long, int and float to it. It rebuilds a
 * descriptor as a nullable double property whose default is zero, clamped into any declared range.
 * The allowed-type list carries over, with this type replaced by the descriptor's own Type.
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
    internal sealed class NullableDoubleBlockDataType : ValueTypeBlockDataType<double?>
    {
        private NullableDoubleBlockDataType() : base(OPS.K(11949), true, Torverex.Base.Data.Serialization.NullableDoubleSerializer.Instance)
        {
        }

        /// <summary>
        /// Shared singleton that CreateConvertedDescriptor takes out of the allowed-type list.
        /// </summary>
        public static NullableDoubleBlockDataType Instance = new NullableDoubleBlockDataType();
        public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
        {
            return new ValueDesignTimeDataPort((DataPortDescriptor)description, owner);
        }

        public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            // The cast throws InvalidCastException unless the descriptor is a
            // BlockPropertyDescriptor<double?, double?>.
            global::SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<double?, double?> typedDescription = (global::SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<double?, double?>)description;
            return new SympholightCore.Workflow.Model.Internal.NullableDoubleDesignTimeBlockProperty(typedDescription, owner, typedDescription.InitialValue);
        }

        protected override bool CheckCanConvert(Type type)
        {
            // Only these three numeric types pass; double itself and strings are not listed.
            return type == typeof(long) || type == typeof(int) || type == typeof(float);
        }

        protected override double? DoConvert<TValue>(TValue value)
        {
            // Every converted value is non-null. The int 7 becomes 7.0, but a long beyond 2^53 may
            // not survive exactly, because double cannot hold every such integer.
            return new double?(Convert.ToDouble((object)value));
        }

        public override RuntimePort CreateRuntimeInstance(RuntimeBlock block, IPortDescriptor descriptor, IPortAttribute[] attributes)
        {
            return new RuntimeDataPort<double?>(block, (DataPortDescriptor)descriptor, this, attributes);
        }

        public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock block, BlockPropertyDescriptor descriptor)
        {
            var typedDescriptor = (global::SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<double?, double?>)descriptor;
            return new SympholightCore.Workflow.Model.NullableDoubleRuntimeBlockProperty(block, typedDescriptor, typedDescriptor.InitialValue);
        }

        public override BlockPropertyDescriptor CreateConvertedDescriptor(BlockPropertyDescriptor description)
        {
            // A null DataTypes starts an empty set; this type is then swapped for the descriptor's
            // own Type.
            var dataTypes = description.DataTypes != null ? new HashSet<IBlockDataType>(description.DataTypes) : new HashSet<IBlockDataType>();
            dataTypes.Remove(Instance);
            dataTypes.Add(description.Type);
            // The default is zero, not null, even though the type allows null.
            double initialValue = 0d;
            var range = (BlockPropertyValueRangeAttribute)description.GetAttribute(BlockPropertyValueRangeAttribute.AttributeID);
            if (range != null) {
                // The default is clamped to the range bounds, so a range such as [5,10] can
                // move it off zero.
                initialValue = Clamp(initialValue, Convert.ToDouble(range.Min, System.Globalization.CultureInfo.InvariantCulture), Convert.ToDouble(range.Max, System.Globalization.CultureInfo.InvariantCulture));
            }
            // initialValue is a plain double here and becomes a non-null double? when it reaches
            // the descriptor.
            var result = new NullableDoubleBlockPropertyDescriptor(description.Identifier, description.DisplayName, initialValue, description.Access, description.Description, description.Category, dataTypes.ToArray());
            // Attributes, including any range, are copied to the new descriptor.
            result.SetAttributes(description.GetAttributes());
            return result;
        }
    } // class
} // ns
