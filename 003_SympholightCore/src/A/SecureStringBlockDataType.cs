/*
 * Describes the SecureString type for workflow blocks. It builds design-time and runtime ports and
 * properties that hold SecureString values. No other type is reported as convertible, and
 * DoConvert throws if it is reached. Descriptor conversion makes a fresh SecureString property
 * with a null initial value.
 */
using System;
using System.Security;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base.Data;
namespace A
{
    internal sealed class SecureStringBlockDataType : ValueTypeBlockDataType<SecureString>
    {
        private SecureStringBlockDataType() : base(OPS.K(12117), false, Torverex.Base.Data.Serialization.SecureStringSerializer.Instance)
        {
        }

        public static SecureStringBlockDataType Instance = new SecureStringBlockDataType();
        public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
        {
            return new ValueDesignTimeDataPort((DataPortDescriptor)description, owner);
        }

        public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            var typedDescription = (BlockPropertyDescriptor<SecureString, SecureString>)description;
            // Throws InvalidCastException unless the descriptor is a
            // BlockPropertyDescriptor<SecureString, SecureString>; the initial value, which may be
            // null, is passed on as is.
            return new SecureStringDesignTimeBlockProperty(typedDescription, owner, typedDescription.InitialValue);
        }

        protected override bool CheckCanConvert(Type type)
        {
            return false;
        }

        protected override SecureString DoConvert<TValue>(TValue value)
        {
            // Throws InvalidOperationException for every input, null included.
            throw new InvalidOperationException();
        }

        public override RuntimePort CreateRuntimeInstance(RuntimeBlock block, IPortDescriptor descriptor, IPortAttribute[] attributes)
        {
            return new RuntimeDataPort<SecureString>(block, (DataPortDescriptor)descriptor, this, attributes);
        }

        public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock block, BlockPropertyDescriptor descriptor)
        {
            var typedDescriptor = (BlockPropertyDescriptor<SecureString, SecureString>)descriptor;
            // The cast throws InvalidCastException on a descriptor typed for anything else.
            return new SecureStringRuntimeBlockProperty(block, typedDescriptor, typedDescriptor.InitialValue);
        }

        public override BlockPropertyDescriptor CreateConvertedDescriptor(BlockPropertyDescriptor description)
        {
            // Only the identifier, display name, access, description and category are copied. No
            // data-type list or attributes are passed, and the initial value is null.
            return new SecureStringBlockPropertyDescriptor(description.Identifier, description.DisplayName, null, description.Access, description.Description, description.Category);
        }
    } // class
} // ns
