/*
 * Describes double values for workflow blocks as a single shared instance identified as "EUDouble"
 * and serialized by DoubleSerializer. Unlike the date types it accepts conversion from long, int,
 * float, DateTime and string. It builds ports and properties from cast descriptors, and
 * ConvertToPropertyCapableDataType rebuilds a descriptor as a DoubleBlockPropertyDescriptor
 * starting at zero, clamped to any range attribute.
 */
using Torverex.Base;
using Torverex.OldRenderEngine.MixinManagement.Implementation.BlockTypes.ContentBlock;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SympholightCore.Content.Workflow
{
    /// <summary>
    /// The type that represents doubles.
    /// </summary>
    internal sealed class DoubleDataType
        : ValueDataTypeDescriptorBase<double>
    {
        /// <summary>
        /// Private, so Instance is the only object of this type.
        /// </summary>
        private DoubleDataType()
            : base("EUDouble", true, Torverex.Base.Data.Serialization.DoubleSerializer.Instance)
        {
        }

        /// <summary>
        /// A static field that is not readonly, so it can be reassigned.
        /// </summary>
        public static DoubleDataType Instance = new DoubleDataType();

        public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
        {
            return new ContentObjectDesignTimeBlockPort((DataPortDescriptor)description, owner);
        }

        public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            BlockPropertyDescriptor<double, double> doubleDescription = (BlockPropertyDescriptor<double, double>)description;
            // The descriptor must be BlockPropertyDescriptor<double, double>, otherwise the cast
            // throws.
            return new A.MNM(doubleDescription, owner, doubleDescription.InitialValue);
        }

        /// <summary>
        /// These five source types are the only ones accepted; double itself is not in the list.
        /// </summary>
        protected override bool CanConvertFromObjectInternal(Type type)
        {
            return (type == typeof(long) || type == typeof(int) || type == typeof(float) || type == typeof(DateTime) || type == typeof(string));
        }

        protected override double ConvertFromObjectInternal<T>(T value)
        {
            if (value is DateTime)
            {
                DateTime dateTimeValue = (DateTime)(object)value;
                return Convert.ToDouble(dateTimeValue.Ticks / TimeSpan.TicksPerMillisecond);
            }
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        public override RuntimePort CreateRuntimeInstance(RuntimeBlock owner, IPortDescriptor description, IPortAttribute[] allAttributes)
        {
            return new RuntimeDataPort<double>(owner, (DataPortDescriptor)description, this, allAttributes);
        }

        public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock owner, BlockPropertyDescriptor description)
        {
            BlockPropertyDescriptor<double, double> doubleDescription = (BlockPropertyDescriptor<double, double>)description;
            return new global::SympholightCore.Workflow.Engine.DoubleBlockProperty(owner, doubleDescription, doubleDescription.InitialValue);
        }

        public override BlockPropertyDescriptor ConvertToPropertyCapableDataType(BlockPropertyDescriptor source)
        {
            HashSet<IBlockDataType> newDataTypes = source.DataTypes != null ? new HashSet<IBlockDataType>(source.DataTypes) : new HashSet<IBlockDataType>();
            newDataTypes.Remove(this);
            newDataTypes.Add(source.Type);

            double value = 0.0d;
            var attr = (BlockPropertyValueRangeAttribute)source.GetAttribute(BlockPropertyValueRangeAttribute.AttributeID);
            DoubleBlockPropertyDescriptor newDesc;
            if (attr != null)
            {
                var min = Convert.ToDouble(attr.Min);
                var max = Convert.ToDouble(attr.Max);
                value = ConstrainToMinAndMax(value, min, max);
            }
            newDesc = new DoubleBlockPropertyDescriptor(source.Identifier, source.DisplayName, value, source.Access, source.Description, source.Category, newDataTypes.ToArray());
            newDesc.SetAttributes(source.GetAttributes());
            return newDesc;
        }
    }
}
