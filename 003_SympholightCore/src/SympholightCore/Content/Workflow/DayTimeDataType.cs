/*
 * Describes time-of-day values held as DateTime, as a single shared instance identified as
 * "EUDayTime" and serialized by DayTimeSerializer. Design-time properties use the day-time
 * property, while runtime properties use the same DateTimeRuntimeBlockProperty as full date-times.
 * ConvertToPropertyCapableDataType rebuilds a descriptor as a DayTimeBlockPropertyDescriptor whose
 * initial value is the current local time, clamped to any range attribute.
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
    /// The data type that represents day times.
    /// </summary>
    internal sealed class DayTimeDataType
        : ValueDataTypeDescriptorBase<DateTime>
    {
        /// <summary>
        /// Private, so Instance is the only object of this type.
        /// </summary>
        private DayTimeDataType()
            : base("EUDayTime", false, Torverex.Base.Data.Serialization.DayTimeSerializer.Instance)
        {
        }

        /// <summary>
        /// A static field that is not readonly, so it can be reassigned.
        /// </summary>
        public static DayTimeDataType Instance = new DayTimeDataType();

        public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
        {
            return new ContentObjectDesignTimeBlockPort((DataPortDescriptor)description, owner);
        }

        public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            BlockPropertyDescriptor<DateTime, DateTime> dateTimeDescription = (BlockPropertyDescriptor<DateTime, DateTime>)description;
            return new DayTimeDesignTimeBlockProperty(dateTimeDescription, owner, dateTimeDescription.InitialValue);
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
        /// Runtime storage reuses DateTimeRuntimeBlockProperty; the descriptor must be
        /// BlockPropertyDescriptor&lt;DateTime, DateTime&gt; or the cast throws.
        /// </summary>
        public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock owner, BlockPropertyDescriptor description)
        {
            BlockPropertyDescriptor<DateTime, DateTime> dateTimeDescription = (BlockPropertyDescriptor<DateTime, DateTime>)description;
            return new DateTimeRuntimeBlockProperty(owner, dateTimeDescription, dateTimeDescription.InitialValue);
        }

        /// <summary>
        /// Swaps this type for the source's own type in a copied data type set. The initial value
        /// is DateTime.Now, clamped when a range attribute exists; its bounds are cast to DateTime
        /// and throw otherwise. All source attributes are carried over.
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
            DayTimeBlockPropertyDescriptor newDesc = new DayTimeBlockPropertyDescriptor(source.Identifier, source.DisplayName, value, source.Access, source.Description, source.Category, newDataTypes.ToArray());
            newDesc.SetAttributes(source.GetAttributes());
            return newDesc;
        }
    }
}
