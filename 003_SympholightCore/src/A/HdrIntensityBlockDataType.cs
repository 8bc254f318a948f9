using System;
using System.Collections.Generic;
using System.Linq;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base.Data.Serialization;
using Torverex.Scripting.Compatibility;

namespace A
{
    /// <summary>
    /// Intensity block data type (brightness and factor); saved under the name its other copy in
    /// Workflow/Model/DataTypes gives it.
    /// </summary>
    internal sealed class HdrIntensityBlockDataType : ZEM<HdrIntensity>
    {
        public static readonly HdrIntensityBlockDataType Instance = new HdrIntensityBlockDataType();

        private HdrIntensityBlockDataType() : base("SympholightCore.HdrIntensity", false, HdrIntensitySerializer.Instance)
        {
        }

        public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
        {
            return new MVM((DataPortDescriptor)description, owner);
        }

        public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            var typedDescription = (BlockPropertyDescriptor<HdrIntensity, HdrIntensity>)description;
            return new HdrIntensityDesignTimeBlockProperty(typedDescription, owner, typedDescription.InitialValue);
        }

        /// <summary>
        /// No other type converts to an intensity.
        /// </summary>
        protected override bool K(Type type)
        {
            return false;
        }

        protected override HdrIntensity D<TValue>(TValue value)
        {
            // Unreachable as long as K returns false.
            throw new InvalidOperationException();
        }

        public override RuntimePort CreateRuntimeInstance(RuntimeBlock block, IPortDescriptor descriptor, IPortAttribute[] attributes)
        {
            return new RuntimeDataPort<HdrIntensity>(block, (DataPortDescriptor)descriptor, this, attributes);
        }

        public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock block, BlockPropertyDescriptor descriptor)
        {
            var typedDescriptor = (BlockPropertyDescriptor<HdrIntensity, HdrIntensity>)descriptor;
            return new HdrIntensityRuntimeBlockProperty(block, typedDescriptor, typedDescriptor.InitialValue);
        }

        /// <summary>
        /// The data-type set is rebuilt without this type and with the described one; the new
        /// descriptor starts at <see cref="HdrIntensity.None"/>.
        /// </summary>
        public override BlockPropertyDescriptor CreateConvertedDescriptor(BlockPropertyDescriptor description)
        {
            var dataTypes = description.DataTypes != null ? new HashSet<IBlockDataType>(description.DataTypes) : new HashSet<IBlockDataType>();
            dataTypes.Remove(Instance);
            dataTypes.Add(description.Type);
            var result = new HdrIntensityBlockPropertyDescriptor(description.Identifier, description.DisplayName, HdrIntensity.None, description.Access, description.Description, description.Category, dataTypes.ToArray());
            result.SetAttributes(description.GetAttributes());
            return result;
        }
    }
}
