using System;
using Torverex.Base.Data;
using Torverex.Base.Data.Serialization;
using Torverex.Contracts.Internal;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.DataTypes
{
    /// <summary>
    /// This is a base class for data types of value-description pairs, used to present design time flavors of better values
    /// </summary>
    /// <typeparam name="T">The .NET type that is used for the values of the block data type, text representation is represented by a string, compatible pairs have the type of T</typeparam>
    internal abstract class ValueDescriptionPairDataTypeBase<T> : SerializerBlockDataTypeBase<T>
        
        where T : ValueDescriptionPair
    {
        protected ValueDescriptionPairDataTypeBase(String identifier, Boolean valuesAreStrings, IValueTypeSerializer<T> serializer)
            : base(identifier, valuesAreStrings, serializer)
        {
        }

        public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
        {
            throw new InvalidOperationException("block data type property must be of type");
        }

        public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            // The cast throws unless the descriptor's design and runtime types are both exactly T.
            var typedDescription = (BlockPropertyDescriptor<T, T>)description;
            return new A.ValueDescriptionPairDesignTimeBlockProperty<T>(typedDescription, owner, typedDescription.InitialValue);
        }

        public override RuntimePort CreateRuntimeInstance(RuntimeBlock owner, IPortDescriptor portDescriptor, IPortAttribute[] portAttributes)
        {
            throw new InvalidOperationException("block data type property must be of type");
        }

        public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock owner, BlockPropertyDescriptor description)
        {
            var typedDescription = (BlockPropertyDescriptor<T, T>)description;
            return new Engine.EnumBlockProperty<T>(owner, typedDescription, typedDescription.InitialValue);
        }

        /// <summary>
        /// No runtime copy is needed because design and runtime share T. The method only verifies
        /// the descriptor type and returns the same instance.
        /// </summary>
        public override BlockPropertyDescriptor CreateConvertedDescriptor(BlockPropertyDescriptor propertyDescriptor)
        {
            var typedDescription = propertyDescriptor as BlockPropertyDescriptor<T, T>;
            if (typedDescription == null)
            {
                throw new InvalidOperationException("descriptor does not match the required data type");
            }

            return propertyDescriptor;
        }
    
    }


}
