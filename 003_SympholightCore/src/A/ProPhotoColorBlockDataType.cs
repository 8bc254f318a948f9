/*
 * Describes the ProPhotoColor type. It builds design-time and runtime ports and properties for
 * ProPhotoColor values and rebuilds a descriptor as a ProPhotoColor property that defaults to
 * ProPhotoColors.Black. CheckCanConvert reports no source type as convertible, while DoConvert
 * turns any value into a color by parsing its text form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Scripting.Compatibility;
using Torverex.Base.Data;
namespace A
{
    internal sealed class ProPhotoColorBlockDataType : ValueTypeBlockDataType<ProPhotoColor>
    {
        private ProPhotoColorBlockDataType() : base(OPS.K(12090), false, Torverex.Base.Data.Serialization.ProPhotoColorSerializer.Instance)
        {
        }

        public static ProPhotoColorBlockDataType Instance = new ProPhotoColorBlockDataType();
        public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
        {
            return new ValueDesignTimeDataPort((DataPortDescriptor)description, owner);
        }

        public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            global::SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<ProPhotoColor, ProPhotoColor> typedDescription = (global::SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<ProPhotoColor, ProPhotoColor>)description;
            // The cast throws InvalidCastException unless the descriptor is a
            // BlockPropertyDescriptor<ProPhotoColor, ProPhotoColor>.
            return new ProPhotoColorDesignTimeBlockProperty(typedDescription, owner, typedDescription.InitialValue);
        }

        protected override bool CheckCanConvert(Type type)
        {
            return false;
        }

        protected override ProPhotoColor DoConvert<TValue>(TValue value)
        {
            // The value becomes text through ToString and is then parsed, so a null reference
            // throws NullReferenceException here. What happens to text that cannot be read is up
            // to ProPhotoColor.Parse.
            global::Torverex.Scripting.Compatibility.ProPhotoColor color = global::Torverex.Scripting.Compatibility.ProPhotoColor.Parse(value.ToString());
            return color;
        }

        public override RuntimePort CreateRuntimeInstance(RuntimeBlock block, IPortDescriptor descriptor, IPortAttribute[] attributes)
        {
            return new RuntimeDataPort<ProPhotoColor>(block, (DataPortDescriptor)descriptor, this, attributes);
        }

        public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock block, BlockPropertyDescriptor descriptor)
        {
            var typedDescriptor = (global::SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor<ProPhotoColor, ProPhotoColor>)descriptor;
            // The cast throws InvalidCastException on a descriptor typed for anything else.
            return new SympholightCore.Workflow.Model.ProPhotoColorRuntimeBlockProperty(block, typedDescriptor, typedDescriptor.InitialValue);
        }

        public override BlockPropertyDescriptor CreateConvertedDescriptor(BlockPropertyDescriptor description)
        {
            // A null DataTypes starts an empty set; this type is swapped for the descriptor's own
            // Type.
            var dataTypes = description.DataTypes != null ? new HashSet<IBlockDataType>(description.DataTypes) : new HashSet<IBlockDataType>();
            dataTypes.Remove(Instance);
            dataTypes.Add(description.Type);
            // The converted property defaults to black rather than to any value taken from the
            // source descriptor.
            var result = new ProPhotoColorBlockPropertyDescriptor(description.Identifier, description.DisplayName, ProPhotoColors.Black, description.Access, description.Description, description.Category, dataTypes.ToArray());
            // Attributes from the source descriptor are carried over.
            result.SetAttributes(description.GetAttributes());
            return result;
        }
    } // class
} // ns
