/*
 * Describes the int-array value type. It supports block properties holding int arrays at design
 * time and run time, but not ports, and it reports no other type as convertible to it. Descriptor
 * conversion yields an int-array property with an empty default, and design-time text editing goes
 * through IntArraySerializer with one string per element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Contracts.Internal;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base.Data;
namespace A
{
    internal class IntArrayBlockDataType : ValueTypeBlockDataType<int[]>, IDesignTimeBlockArrayDataType<int[]>
    {
        private IntArrayBlockDataType() : base(OPS.K(11881), false, IntArraySerializer.Instance)
        {
        }

        public static IntArrayBlockDataType Instance = new IntArrayBlockDataType();
        public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
        {
            // Int arrays exist only as block properties, so asking for a port of this type throws.
            throw new NotSupportedException();
        }

        public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            // Throws InvalidCastException unless the descriptor is a
            // BlockPropertyDescriptor<int[], int[]>.
            var typedDescription = (BlockPropertyDescriptor<int[], int[]>)description;
            return new SympholightCore.Workflow.Model.Internal.IntArrayDesignTimeBlockProperty(typedDescription, owner, typedDescription.InitialValue);
        }

        public override RuntimePort CreateRuntimeInstance(RuntimeBlock block, IPortDescriptor descriptor, IPortAttribute[] attributes)
        {
            throw new NotSupportedException();
        }

        public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock block, BlockPropertyDescriptor descriptor)
        {
            var typedDescriptor = (BlockPropertyDescriptor<int[], int[]>)descriptor;
            return new IntArrayRuntimeBlockProperty(block, typedDescriptor, typedDescriptor.InitialValue);
        }

        public override BlockPropertyDescriptor CreateConvertedDescriptor(BlockPropertyDescriptor description)
        {
            // The allowed types lose this type and gain the descriptor's own Type; a null
            // DataTypes starts an empty set.
            var dataTypes = description.DataTypes != null ? new HashSet<IBlockDataType>(description.DataTypes) : new HashSet<IBlockDataType>();
            dataTypes.Remove(Instance);
            dataTypes.Add(description.Type);
            // The new property starts as an empty array, not null.
            var result = new IntArrayBlockPropertyDescriptor(description.Identifier, description.DisplayName, new int[0], description.Access, description.Description, description.Category, dataTypes.ToArray());
            result.SetAttributes(description.GetAttributes());
            return result;
        }
        protected override bool CheckCanConvert(Type type)
        {
            // No source type is reported as convertible, and DoConvert below throws for every
            // input.
            return false;
        }

        protected override int[] DoConvert<TValue>(TValue value)
        {
            throw new NotSupportedException();
        }

        public IList<string> GetTextValuesForDesignTime(int[] value)
        {
            // A null array yields an empty list, so at design time null and an empty array look
            // the same.
            return IntArraySerializer.Instance.GetTextValues(value);
        }

        public bool ParseTextValuesForDesignTime(IReadOnlyList<string> textValues, int[] fallbackValue, out int[] value)
        {
            // requiresValue is passed as false. Any element that fails to parse makes the whole
            // call return false with a null value.
            return IntArraySerializer.Instance.ParseTextValues(textValues, false, fallbackValue, out value);
        }
    } // class
} // ns
