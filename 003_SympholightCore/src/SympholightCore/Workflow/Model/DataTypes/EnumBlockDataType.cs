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
    /// Block data type of an enumeration, one instance per enum type. Values of other types are not
    /// converted.
    /// </summary>
    internal sealed class EnumBlockDataType<T> : ZEM<T> where T : struct, IConvertible
    {
        public static readonly EnumBlockDataType<T> Instance = new EnumBlockDataType<T>();

        private EnumBlockDataType() : base(typeof(T).Name, false, EnumSerializer<T>.Instance)
        {
        }

        public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
        {
            return new MVM((DataPortDescriptor)description, owner);
        }

        public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            var typedDescription = (EnumBlockPropertyDescriptor<T>)description;
            return new EnumDesignTimeBlockProperty<T>(typedDescription, owner, typedDescription.InitialValue);
        }

        protected override bool K(Type type)
        {
            return false;
        }

        protected override T D<TValue>(TValue value)
        {
            throw new InvalidOperationException();
        }

        public override RuntimePort CreateRuntimeInstance(RuntimeBlock owner, IPortDescriptor description, IPortAttribute[] attributes)
        {
            return new RuntimeDataPort<T>(owner, (DataPortDescriptor)description, this, attributes);
        }

        public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock owner, BlockPropertyDescriptor description)
        {
            var typedDescription = (EnumBlockPropertyDescriptor<T>)description;
            return new EnumRuntimeBlockProperty<T>(owner, typedDescription, typedDescription.InitialValue);
        }

        /// <summary>
        /// Rebuilds the descriptor as an enum descriptor starting at the default member; the
        /// data-type set drops this Instance and adds the descriptor's own type.
        /// </summary>
        public override BlockPropertyDescriptor CreateConvertedDescriptor(BlockPropertyDescriptor description)
        {
            var dataTypes = description.DataTypes != null ? new HashSet<IBlockDataType>(description.DataTypes) : new HashSet<IBlockDataType>();
            dataTypes.Remove(Instance);
            dataTypes.Add(description.Type);
            var result = new EnumBlockPropertyDescriptor<T>(description.Identifier, description.DisplayName, default(T), description.Access, description.Description, description.Category, dataTypes.ToArray());
            result.SetAttributes(description.GetAttributes());
            return result;
        }
    }
}
