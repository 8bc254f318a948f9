namespace SympholightCore.Workflow.Model.DataTypes
{
    using System;
    using Torverex.Base.Data.Serialization;
    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model.Descriptors;

    public sealed class DoubleDataType : ValueTypeBlockDataType<double>
    {
        public static DoubleDataType Instance = new DoubleDataType();

        private DoubleDataType() : base(A.h.amm(10286), true, DoubleSerializer.Instance)
        {
        }

        public override DesignTimePort CreateDesignTimeInstance(DesignTimeBlock owner, PortDescriptor description)
        {
            return new A.ax((DataPortDescriptor)description, owner);
        }

        public override DesignTimeBlockProperty CreateDesignTimeInstance(DesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            var propertyDescriptor = (BlockPropertyDescriptor<double, double>)description;
            return new A.DoubleDesignTimeBlockProperty(propertyDescriptor, owner, propertyDescriptor.InitialValue);
        }

        protected override bool CheckCanConvert(Type from)
        {
            // Decimal, short, byte and string are not listed, so this check returns false for
            // them.
            return from == typeof(long) || from == typeof(int) || from == typeof(float) || from == typeof(DateTime);
        }

        protected override double DoConvert<TOtherType>(TOtherType other)
        {
            if (other is DateTime)
            {
                // Ticks are 100-nanosecond units, so dividing by 10000 gives milliseconds. The
                // division is done on long first, so the remainder is lost: Ticks 25000 gives 2.0,
                // not 2.5. DateTimeKind plays no part.
                return Convert.ToDouble(((DateTime)(object)other).Ticks / 10000);
            }

            // A long above 2^53 can lose precision in the double result.
            return Convert.ToDouble(other);
        }

        internal override RuntimePort __n1f18d650d205d71d934c3646(RuntimeBlock block, PortDescriptor descriptor)
        {
            return new RuntimeDataPort<double>(block, (DataPortDescriptor)descriptor, this);
        }

        internal override RuntimeBlockProperty __n1f18d650d205d71d934c3646(RuntimeBlock block, BlockPropertyDescriptor descriptor)
        {
            var propertyDescriptor = (BlockPropertyDescriptor<double, double>)descriptor;
            return new A.bz(block, propertyDescriptor, propertyDescriptor.InitialValue);
        }

        internal override BlockPropertyDescriptor __n4d7b3ef7300acf70c892d832(BlockPropertyDescriptor descriptor)
        {
            // Uses the same remove-then-add rewrite as for bool, so descriptor.Type always ends up
            // in the array, and null DataTypes start an empty set.
            var hashSet = descriptor.DataTypes != null ? new System.Collections.Generic.HashSet<BlockDataType>(descriptor.DataTypes) : new System.Collections.Generic.HashSet<BlockDataType>();
            hashSet.Remove(Instance);
            hashSet.Add(descriptor.Type);
            // 0.0 is passed as the literal value argument of the rebuilt descriptor.
            return new DoubleBlockPropertyDescriptor(descriptor.Identifier, descriptor.DisplayName, 0.0, descriptor.Access, descriptor.Description, descriptor.Category, System.Linq.Enumerable.ToArray(hashSet));
        }
    }
}
