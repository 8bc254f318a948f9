/*
 * Describes DateTime values for workflow blocks as a single shared instance identified as
 * "EUDateTime" and serialized by DateTimeSerializer. It builds design-time and runtime ports and
 * properties, casting each descriptor to the concrete type it expects.
 * ConvertToPropertyCapableDataType rebuilds a descriptor as a DateTimeBlockPropertyDescriptor with
 * this type swapped out of its data type list and an initial value taken from the current local
 * time.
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
    /// The data type that represents date times.
    /// </summary>
    internal sealed class DateTimeDataType
        : ValueDataTypeDescriptorBase<DateTime>
    {
        /// <summary>
        /// Private, so Instance is the only object of this type.
        /// </summary>
        private DateTimeDataType()
            : base("EUDateTime", false, Torverex.Base.Data.Serialization.DateTimeSerializer.Instance)
        {
        }

        /// <summary>
        /// A static field that is not readonly, so it can be reassigned.
        /// </summary>
        public static DateTimeDataType Instance = new DateTimeDataType();

        public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
        {
            return new ContentObjectDesignTimeBlockPort((DataPortDescriptor)description, owner);
        }

        public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            BlockPropertyDescriptor<DateTime, DateTime> dateTimeDescription = (BlockPropertyDescriptor<DateTime, DateTime>)description;
            return new A.DateTimeDesignTimeBlockProperty(dateTimeDescription, owner, dateTimeDescription.InitialValue);
        }

        /// <summary>
        /// No source type is reported as convertible; ConvertFromObjectInternal still converts with
        /// Convert.ToDateTime under the invariant culture.
        /// </summary>
        protected override bool CanConvertFromObjectInternal(Type type)
        {
            return false;
        }

        protected override DateTime ConvertFromObjectInternal<T>(T value)
        {
            return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
        }

        public override RuntimePort CreateRuntimeInstance(RuntimeBlock owner, IPortDescriptor description, IPortAttribute[] allAttributes)
        {
            return new RuntimeDataPort<DateTime>(owner, (DataPortDescriptor)description, this, allAttributes);
        }

        /// <summary>
        /// The descriptor must be BlockPropertyDescriptor&lt;DateTime, DateTime&gt;, otherwise the
        /// cast throws.
        /// </summary>
        public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock owner, BlockPropertyDescriptor description)
        {
            BlockPropertyDescriptor<DateTime, DateTime> dateTimeDescription = (BlockPropertyDescriptor<DateTime, DateTime>)description;
            return new DateTimeRuntimeBlockProperty(owner, dateTimeDescription, dateTimeDescription.InitialValue);
        }

        /// <summary>
        /// Copies the source's data types (or starts empty), removes this type and adds the
        /// source's own type. The initial value is the local time at the call, moved into the range
        /// attribute's bounds when one exists; the bounds are cast straight to DateTime, so
        /// non-DateTime bounds throw. All source attributes are copied to the new descriptor.
        /// </summary>
        public override BlockPropertyDescriptor ConvertToPropertyCapableDataType(BlockPropertyDescriptor source)
        {
            HashSet<IBlockDataType> newDataTypes = source.DataTypes != null ? new HashSet<IBlockDataType>(source.DataTypes) : new HashSet<IBlockDataType>();
            newDataTypes.Remove(this);
            newDataTypes.Add(source.Type);
            var value = DateTime.Now;
            BlockPropertyValueRangeAttribute attr = (BlockPropertyValueRangeAttribute)source.GetAttribute(BlockPropertyValueRangeAttribute.AttributeID);
            if (attr != null)
            {
                value = ConstrainToMinAndMax(value, (DateTime)attr.Min, (DateTime)attr.Max);
            }
            DateTimeBlockPropertyDescriptor newDesc = new DateTimeBlockPropertyDescriptor(source.Identifier, source.DisplayName, value, source.Access, source.Description, source.Category, newDataTypes.ToArray());
            newDesc.SetAttributes(source.GetAttributes());
            return newDesc;
        }
    }
}
