/*
 * Describes the general object type, which only works for ports. Design-time and runtime ports are
 * built for it, while asking for a block property of either kind throws InvalidOperationException.
 * Values pass through conversion unchanged, and a non-null descriptor given for conversion is
 * returned as it is.
 */
using System;
using Torverex.Contracts.Internal;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base.Data;
namespace A
{
    internal sealed class ObjectBlockDataType : ValueTypeBlockDataType<object>
    {
        private ObjectBlockDataType() : base(OPS.K(12075), false, Torverex.Base.Data.Serialization.ObjectSerializer.Instance)
        {
        }

        public static ObjectBlockDataType Instance = new ObjectBlockDataType();
        public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
        {
            return new ValueDesignTimeDataPort((DataPortDescriptor)description, owner);
        }

        public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            throw new InvalidOperationException(OPS.K(11978));
        }

        protected override bool CheckCanConvert(Type type)
        {
            // IsSubclassOf is false for object itself and for interface types, so those are not
            // reported as convertible; classes and value types are.
            return type.IsSubclassOf(typeof(object));
        }

        protected override object DoConvert<TValue>(TValue value)
        {
            // The value is returned as it is; a value type is boxed on the way out.
            return value;
        }

        public override RuntimePort CreateRuntimeInstance(RuntimeBlock block, IPortDescriptor descriptor, IPortAttribute[] attributes)
        {
            // Uses RuntimeObjectDataPort rather than the generic RuntimeDataPort that the typed
            // data types build.
            return new RuntimeObjectDataPort(block, (DataPortDescriptor)descriptor, this, attributes);
        }

        public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock block, BlockPropertyDescriptor descriptor)
        {
            throw new InvalidOperationException(OPS.K(11978));
        }

        public override BlockPropertyDescriptor CreateConvertedDescriptor(BlockPropertyDescriptor description)
        {
            if (description == null) {
                throw new InvalidOperationException(OPS.K(11978));
            }

            // No copy is made: the caller gets back the same descriptor instance.
            return description;
        }
    } // class
} // ns
