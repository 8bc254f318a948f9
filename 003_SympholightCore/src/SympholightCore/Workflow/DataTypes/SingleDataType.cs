using System;
using System.Globalization;
using A;
using Torverex.Base.Data.Serialization;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Internal;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.DataTypes
{
    /// <summary>
    /// Block data type of float values on ports, shared through the single Instance field. No block
    /// of the program declares a float property, so no property of this type is made.
    /// </summary>
    internal sealed class SingleDataType : ValueTypeBlockDataType<float>
    {
        public static readonly SingleDataType Instance = new SingleDataType();

        private SingleDataType() : base("Single", true, FloatSerializer.Instance)
        {
        }

        public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
        {
            return new ValueDesignTimeDataPort((DataPortDescriptor)description, owner);
        }

        public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            var typedDescription = (BlockPropertyDescriptor<float, float>)description;
            return new FloatDesignTimeBlockProperty(typedDescription, owner, typedDescription.InitialValue);
        }

        protected override bool CheckCanConvert(Type type)
        {
            return type == typeof(long) || type == typeof(int) || type == typeof(double) || type == typeof(string);
        }

        protected override float DoConvert<TValue>(TValue value)
        {
            return Convert.ToSingle(value, CultureInfo.InvariantCulture);
        }

        public override RuntimePort CreateRuntimeInstance(RuntimeBlock owner, IPortDescriptor description, IPortAttribute[] attributes)
        {
            return new RuntimeDataPort<float>(owner, (DataPortDescriptor)description, this, attributes);
        }

        public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock owner, BlockPropertyDescriptor description)
        {
            throw new NotSupportedException();
        }

        public override BlockPropertyDescriptor CreateConvertedDescriptor(BlockPropertyDescriptor description)
        {
            throw new NotSupportedException();
        }
    }
}
