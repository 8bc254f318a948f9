using System;
using A;
using Torverex.Base.Data.Serialization;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.DataTypes
{
    /// <summary>
    /// Data type of a colour given as hex text; it may be connected to a byte-based colour.
    /// </summary>
    internal sealed class HexBasedColor : ValueTypeBlockDataType<object>
    {
        public static readonly HexBasedColor Instance = new HexBasedColor();

        private HexBasedColor() : base(typeof(HexBasedColor).Name, false, ObjectSerializer.Instance)
        {
        }

        public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
        {
            return new ValueDesignTimeDataPort((DataPortDescriptor)description, owner);
        }

        public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            throw new InvalidOperationException();
        }

        protected override bool CheckCanConvert(Type type)
        {
            return false;
        }

        protected override object DoConvert<TValue>(TValue value)
        {
            throw new InvalidOperationException();
        }

        public override RuntimePort CreateRuntimeInstance(RuntimeBlock owner, IPortDescriptor description, IPortAttribute[] attributes)
        {
            return new RuntimeObjectDataPort(owner, (DataPortDescriptor)description, this, attributes);
        }

        public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock owner, BlockPropertyDescriptor description)
        {
            throw new InvalidOperationException();
        }

        public override BlockPropertyDescriptor CreateConvertedDescriptor(BlockPropertyDescriptor description)
        {
            throw new InvalidOperationException();
        }
    }
}
