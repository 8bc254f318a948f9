/*
 * Boolean block data type, shared through Instance because the constructor is private. It is
 * flagged non-numeric, its check accepts only string as a source type, and it converts through
 * Convert.ToBoolean. The remaining overrides create bool ports and properties and rebuild property
 * descriptors around bool.
 */
namespace SympholightCore.Workflow.Model.DataTypes
{
    using System;
    using Torverex.Base.Data.Serialization;
    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model.Descriptors;

    public sealed class BoolDataType : ValueTypeBlockDataType<bool>
    {
        public static BoolDataType Instance = new BoolDataType();

        private BoolDataType() : base(A.h.amm(10249), false, BoolSerializer.Instance)
        {
        }

        public override DesignTimePort CreateDesignTimeInstance(DesignTimeBlock owner, PortDescriptor description)
        {
            return new A.ax((DataPortDescriptor)description, owner);
        }

        public override DesignTimeBlockProperty CreateDesignTimeInstance(DesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            // The cast throws InvalidCastException unless the descriptor was created with bool for
            // both type arguments.
            var propertyDescriptor = (BlockPropertyDescriptor<bool, bool>)description;
            return new A.ab(propertyDescriptor, owner, propertyDescriptor.InitialValue);
        }

        protected override bool CheckCanConvert(Type from)
        {
            return from == typeof(string);
        }

        /// <summary>
        /// Convert.ToBoolean on a string accepts True or False in any letter case with surrounding
        /// white space, so " TRUE " gives true, while "1" or "yes" throws FormatException.
        /// </summary>
        protected override bool DoConvert<TOtherType>(TOtherType other)
        {
            return Convert.ToBoolean(other);
        }

        internal override RuntimePort __n1f18d650d205d71d934c3646(RuntimeBlock block, PortDescriptor descriptor)
        {
            return new RuntimeDataPort<bool>(block, (DataPortDescriptor)descriptor, this);
        }

        internal override RuntimeBlockProperty __n1f18d650d205d71d934c3646(RuntimeBlock block, BlockPropertyDescriptor descriptor)
        {
            var propertyDescriptor = (BlockPropertyDescriptor<bool, bool>)descriptor;
            return new A.bw(block, propertyDescriptor, propertyDescriptor.InitialValue);
        }

        internal override BlockPropertyDescriptor __n4d7b3ef7300acf70c892d832(BlockPropertyDescriptor descriptor)
        {
            // Copies DataTypes into a set, which drops duplicates, or starts empty when DataTypes
            // is null. Removing this instance before adding descriptor.Type keeps descriptor.Type
            // present: {Bool, String} with Type Int64 gives {String, Int64}, and with Type Bool it
            // stays {Bool, String}.
            var hashSet = descriptor.DataTypes != null ? new System.Collections.Generic.HashSet<BlockDataType>(descriptor.DataTypes) : new System.Collections.Generic.HashSet<BlockDataType>();
            hashSet.Remove(Instance);
            hashSet.Add(descriptor.Type);
            // The array follows the set's enumeration order, not the input order, and the literal
            // false is passed rather than any value held by the input descriptor.
            return new BoolBlockPropertyDescriptor(descriptor.Identifier, descriptor.DisplayName, false, descriptor.Access, descriptor.Description, descriptor.Category, System.Linq.Enumerable.ToArray(hashSet));
        }
    }
}
