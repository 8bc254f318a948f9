/*
 * String block data type, exposed through Instance and flagged non-numeric. Its check accepts
 * every source type. Conversion uses the invariant culture for IConvertible values and plain
 * ToString for everything else. The remaining overrides build string ports and properties and
 * rebuild property descriptors with string.Empty as the literal value.
 */
namespace SympholightCore.Workflow.Model.DataTypes
{
    using System;
    using System.Globalization;
    using Torverex.Base.Data.Serialization;
    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model.Descriptors;

    public sealed class StringDataType : ValueTypeBlockDataType<string>
    {
        public static StringDataType Instance = new StringDataType();

        private StringDataType() : base(A.h.amm(10299), false, StringSerializer.Instance)
        {
        }

        public override DesignTimePort CreateDesignTimeInstance(DesignTimeBlock owner, PortDescriptor description)
        {
            return new A.ax((DataPortDescriptor)description, owner);
        }

        public override DesignTimeBlockProperty CreateDesignTimeInstance(DesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            // The cast throws InvalidCastException unless the descriptor uses string for both type
            // arguments.
            var propertyDescriptor = (BlockPropertyDescriptor<string, string>)description;
            return new A.au(propertyDescriptor, owner, propertyDescriptor.InitialValue);
        }

        protected override bool CheckCanConvert(Type from)
        {
            // Returns true for any type, so this check never rejects a source, and a failure can
            // only come from the conversion itself.
            return true;
        }

        protected override string DoConvert<TOtherType>(TOtherType other)
        {
            if (other is IConvertible)
            {
                // Numbers and dates implement IConvertible, so they are formatted the same on
                // every machine: 1.5 becomes "1.5" even where the current culture writes "1,5",
                // and a DateTime uses the invariant pattern.
                return ((IConvertible)(object)other).ToString(CultureInfo.InvariantCulture);
            }

            // A type without IConvertible falls back to its own ToString, which gets no culture
            // argument. other must be non-null here.
            return other.ToString();
        }

        internal override RuntimePort __n1f18d650d205d71d934c3646(RuntimeBlock block, PortDescriptor descriptor)
        {
            return new RuntimeDataPort<string>(block, (DataPortDescriptor)descriptor, this);
        }

        internal override RuntimeBlockProperty __n1f18d650d205d71d934c3646(RuntimeBlock block, BlockPropertyDescriptor descriptor)
        {
            var propertyDescriptor = (BlockPropertyDescriptor<string, string>)descriptor;
            return new A.cf(block, propertyDescriptor, propertyDescriptor.InitialValue);
        }

        internal override BlockPropertyDescriptor __n4d7b3ef7300acf70c892d832(BlockPropertyDescriptor descriptor)
        {
            // A null DataTypes starts an empty set. Removing this instance before adding
            // descriptor.Type keeps descriptor.Type present even when it is StringDataType itself.
            var hashSet = descriptor.DataTypes != null ? new System.Collections.Generic.HashSet<BlockDataType>(descriptor.DataTypes) : new System.Collections.Generic.HashSet<BlockDataType>();
            hashSet.Remove(Instance);
            hashSet.Add(descriptor.Type);
            return new StringBlockPropertyDescriptor(descriptor.Identifier, descriptor.DisplayName, string.Empty, descriptor.Access, descriptor.Description, descriptor.Category, System.Linq.Enumerable.ToArray(hashSet));
        }
    }
}
