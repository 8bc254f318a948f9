/*
 * 64-bit integer block data type, exposed through Instance and flagged numeric. Its check accepts
 * int, float, double, DateTime and any enum type. DateTime becomes whole milliseconds since
 * DateTime.MinValue, and every other source becomes a long through Convert.ToInt64. The remaining
 * overrides produce long ports, properties and property descriptors.
 */
namespace SympholightCore.Workflow.Model.DataTypes
{
    using System;
    using Torverex.Base.Data.Serialization;
    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model.Descriptors;

    public sealed class Int64DataType : ValueTypeBlockDataType<long>
    {
        public static Int64DataType Instance = new Int64DataType();

        private Int64DataType() : base(A.h.amm(10275), true, LongSerializer.Instance)
        {
        }

        public override DesignTimePort CreateDesignTimeInstance(DesignTimeBlock owner, PortDescriptor description)
        {
            return new A.ax((DataPortDescriptor)description, owner);
        }

        public override DesignTimeBlockProperty CreateDesignTimeInstance(DesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            var propertyDescriptor = (BlockPropertyDescriptor<long, long>)description;
            return new A.ak(propertyDescriptor, owner, propertyDescriptor.InitialValue);
        }

        protected override bool CheckCanConvert(Type otherType)
        {
            // BaseType equals Enum only for concrete enum types, so every enum matches, but
            // System.Enum itself, whose base is ValueType, does not.
            return otherType == typeof(int) || otherType == typeof(float) || otherType == typeof(double) || otherType == typeof(DateTime) || otherType.BaseType == typeof(Enum);
        }

        protected override long DoConvert<TOtherType>(TOtherType other)
        {
            if (other is DateTime)
            {
                // Integer division truncates: Ticks 19999 gives 1.
                return Convert.ToInt64(((DateTime)(object)other).Ticks / 10000);
            }

            // For float and double, Convert.ToInt64 rounds to the nearest integer with ties to
            // even, so 2.5 gives 2 and 3.5 gives 4. Values outside the long range throw
            // OverflowException, and an enum yields its underlying numeric value.
            return Convert.ToInt64(other);
        }

        internal override RuntimePort __n1f18d650d205d71d934c3646(RuntimeBlock block, PortDescriptor descriptor)
        {
            return new RuntimeDataPort<long>(block, (DataPortDescriptor)descriptor, this);
        }

        internal override RuntimeBlockProperty __n1f18d650d205d71d934c3646(RuntimeBlock block, BlockPropertyDescriptor descriptor)
        {
            var propertyDescriptor = (BlockPropertyDescriptor<long, long>)descriptor;
            return new A.cb(block, propertyDescriptor, propertyDescriptor.InitialValue);
        }

        internal override BlockPropertyDescriptor __n4d7b3ef7300acf70c892d832(BlockPropertyDescriptor descriptor)
        {
            // Same remove-then-add rewrite as the other types: duplicates collapse, and
            // descriptor.Type stays in the set even when it is Int64 itself.
            var hashSet = descriptor.DataTypes != null ? new System.Collections.Generic.HashSet<BlockDataType>(descriptor.DataTypes) : new System.Collections.Generic.HashSet<BlockDataType>();
            hashSet.Remove(Int64DataType.Instance);
            hashSet.Add(descriptor.Type);
            // 0L is passed as the literal value argument of the rebuilt descriptor.
            return new Int64BlockPropertyDescriptor(descriptor.Identifier, descriptor.DisplayName, 0L, descriptor.Access, descriptor.Description, descriptor.Category, System.Linq.Enumerable.ToArray(hashSet));
        }
    }
}
