using System;
using System.Collections.Generic;
using System.Linq;
using A;
using Torverex.Base.Data.Serialization;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.DataTypes
{
    /// <summary>
    /// Block data type for double values, shared through the single Instance field.
    /// </summary>
    internal sealed class DoubleBlockDataType : ZEM<double>
    {
        private DoubleBlockDataType() : base(OPS.K(10286), true, DoubleSerializer.Instance)
        {
        }

        public static readonly DoubleBlockDataType Instance = new DoubleBlockDataType();

        public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
        {
            return new MVM((DataPortDescriptor)description, owner);
        }

        public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            var typedDescription = (BlockPropertyDescriptor<double, double>)description;
            return new ao(typedDescription, owner, typedDescription.InitialValue);
        }

        protected override bool K(Type type)
        {
            return type == typeof(long) || type == typeof(int) || type == typeof(float) || type == typeof(DateTime) || type == typeof(string);
        }

        protected override double D<TValue>(TValue value)
        {
            // A DateTime becomes whole milliseconds.
            if (value is DateTime)
            {
                object boxed = value;
                return Convert.ToDouble(((DateTime)boxed).Ticks / 10000L);
            }
            return Convert.ToDouble((object)value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public override RuntimePort CreateRuntimeInstance(RuntimeBlock owner, IPortDescriptor description, IPortAttribute[] attributes)
        {
            return new RuntimeDataPort<double>(owner, (DataPortDescriptor)description, this, attributes);
        }

        public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock owner, BlockPropertyDescriptor description)
        {
            var typedDescriptor = (BlockPropertyDescriptor<double, double>)description;
            return new Engine.DoubleBlockProperty(owner, typedDescriptor, typedDescriptor.InitialValue);
        }

        /// <summary>
        /// Rebuilds the descriptor as a double descriptor; the data-type set drops this Instance and
        /// adds the descriptor's own type.
        /// </summary>
        public override BlockPropertyDescriptor CreateConvertedDescriptor(BlockPropertyDescriptor description)
        {
            var dataTypes = description.DataTypes != null ? new HashSet<IBlockDataType>(description.DataTypes) : new HashSet<IBlockDataType>();
            dataTypes.Remove(Instance);
            dataTypes.Add(description.Type);
            double initialValue = 0.0;
            var range = (BlockPropertyValueRangeAttribute)description.GetAttribute(BlockPropertyValueRangeAttribute.AttributeID);
            if (range != null)
            {
                initialValue = Clamp(initialValue, Convert.ToDouble(range.Min), Convert.ToDouble(range.Max));
            }
            var result = new DoubleBlockPropertyDescriptor(description.Identifier, description.DisplayName, initialValue, description.Access, description.Description, description.Category, dataTypes.ToArray());
            result.SetAttributes(description.GetAttributes());
            return result;
        }
    }
}
