/*
 * ProPhotoColor block data type, exposed through Instance and flagged non-numeric. Its check
 * accepts no source type. Its conversion turns the value into text and parses that with
 * ProPhotoColor.Parse. The other overrides build ProPhotoColor ports and properties and rebuild
 * property descriptors with ProPhotoColors.Black as the literal value.
 */
namespace SympholightCore.Workflow.Model.DataTypes
{
    using System;
    using Torverex.Scripting.Compatibility;
    using Torverex.Base.Data.Serialization;
    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model.Descriptors;

    public sealed class ProPhotoColorDataType : ValueTypeBlockDataType<ProPhotoColor>
    {
        public static ProPhotoColorDataType Instance = new ProPhotoColorDataType();

        private ProPhotoColorDataType() : base(A.h.amm(9930), false, ProPhotoColorSerializer.Instance)
        {
        }

        public override DesignTimePort CreateDesignTimeInstance(DesignTimeBlock owner, PortDescriptor description)
        {
            return new A.ax((DataPortDescriptor)description, owner);
        }

        public override DesignTimeBlockProperty CreateDesignTimeInstance(DesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            // The cast throws InvalidCastException unless the descriptor uses ProPhotoColor for
            // both type arguments.
            var propertyDescriptor = (BlockPropertyDescriptor<ProPhotoColor, ProPhotoColor>)description;
            return new A.aq(propertyDescriptor, owner, propertyDescriptor.InitialValue);
        }

        protected override bool CheckCanConvert(Type from)
        {
            // Returns false whatever type is passed.
            return false;
        }

        protected override ProPhotoColor DoConvert<TOtherType>(TOtherType other)
        {
            // other must be non-null, since ToString is called on it. The result depends only on
            // that text, so two sources with the same text give the same color.
            return ProPhotoColor.Parse(other.ToString());
        }

        internal override RuntimePort __n1f18d650d205d71d934c3646(RuntimeBlock block, PortDescriptor descriptor)
        {
            return new RuntimeDataPort<ProPhotoColor>(block, (DataPortDescriptor)descriptor, this);
        }

        internal override RuntimeBlockProperty __n1f18d650d205d71d934c3646(RuntimeBlock block, BlockPropertyDescriptor descriptor)
        {
            var propertyDescriptor = (BlockPropertyDescriptor<ProPhotoColor, ProPhotoColor>)descriptor;
            return new A.bq(block, propertyDescriptor, propertyDescriptor.InitialValue);
        }

        internal override BlockPropertyDescriptor __n4d7b3ef7300acf70c892d832(BlockPropertyDescriptor descriptor)
        {
            // Drops this instance, then adds descriptor.Type, so the resulting array always holds
            // descriptor.Type exactly once; a null DataTypes starts an empty set.
            var hashSet = descriptor.DataTypes != null ? new System.Collections.Generic.HashSet<BlockDataType>(descriptor.DataTypes) : new System.Collections.Generic.HashSet<BlockDataType>();
            hashSet.Remove(Instance);
            hashSet.Add(descriptor.Type);
            return new ProPhotoColorBlockPropertyDescriptor(descriptor.Identifier, descriptor.DisplayName, ProPhotoColors.Black, descriptor.Access, descriptor.Description, descriptor.Category, System.Linq.Enumerable.ToArray(hashSet));
        }
    }
}
