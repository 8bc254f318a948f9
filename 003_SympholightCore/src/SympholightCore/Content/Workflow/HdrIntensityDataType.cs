/*
 * Describes HdrIntensity values for workflow blocks as a single shared instance identified as
 * "EUHdrIntensity" and serialized by HdrIntensitySerializer. It builds design-time and runtime
 * ports and properties from cast descriptors and rejects all conversion from other types.
 * ConvertToPropertyCapableDataType rebuilds a descriptor as an HdrIntensityBlockPropertyDescriptor
 * whose initial value is HdrIntensity.None.
 */
using Torverex.Base;
using Torverex.OldRenderEngine.MixinManagement.Implementation.BlockTypes.ContentBlock;
using Torverex.Scripting.Compatibility;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.Internal;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SympholightCore.Content.Workflow
{
    /// <summary>
    /// The data type that represents HDR intensity.
    /// </summary>
    internal sealed class HdrIntensityDataType
        : ValueDataTypeDescriptorBase<HdrIntensity>
    {
        /// <summary>
        /// Private, so Instance is the only object of this type.
        /// </summary>
        private HdrIntensityDataType()
            : base("EUHdrIntensity", false, Torverex.Base.Data.Serialization.HdrIntensitySerializer.Instance)
        {
        }

        /// <summary>
        /// A static field that is not readonly, so it can be reassigned.
        /// </summary>
        public static HdrIntensityDataType Instance = new HdrIntensityDataType();

        public override IDesignTimePort CreateDesignTimeInstance(IDesignTimeBlock owner, IPortDescriptor description)
        {
            return new ContentObjectDesignTimeBlockPort((DataPortDescriptor)description, owner);
        }

        /// <summary>
        /// The descriptor must be BlockPropertyDescriptor&lt;HdrIntensity, HdrIntensity&gt;,
        /// otherwise the cast throws.
        /// </summary>
        public override IDesignTimeBlockProperty CreateDesignTimeInstance(IDesignTimeBlock owner, BlockPropertyDescriptor description)
        {
            BlockPropertyDescriptor<HdrIntensity, HdrIntensity> intensityBlockPropertyDescriptor = (BlockPropertyDescriptor<HdrIntensity, HdrIntensity>)description;
            return new HdrIntensityDesignTimeBlockProperty(intensityBlockPropertyDescriptor, owner, intensityBlockPropertyDescriptor.InitialValue);
        }

        /// <summary>
        /// No source type converts into HdrIntensity; ConvertFromObjectInternal throws if reached.
        /// </summary>
        protected override bool CanConvertFromObjectInternal(Type type)
        {
            return false;
        }

        protected override HdrIntensity ConvertFromObjectInternal<T>(T value)
        {
            throw new InvalidOperationException();
        }

        public override RuntimePort CreateRuntimeInstance(RuntimeBlock owner, IPortDescriptor description, IPortAttribute[] allAttributes)
        {
            return new RuntimeDataPort<HdrIntensity>(owner, (DataPortDescriptor)description, this, allAttributes);
        }

        /// <summary>
        /// Runtime counterpart of the design-time property above, built from the same descriptor
        /// cast and initial value.
        /// </summary>
        public override RuntimeBlockProperty CreateRuntimeInstance(RuntimeBlock owner, BlockPropertyDescriptor description)
        {
            BlockPropertyDescriptor<HdrIntensity, HdrIntensity> intensityBlockPropertyDescriptor = (BlockPropertyDescriptor<HdrIntensity, HdrIntensity>)description;
            return new HdrIntensityBlockProperty(owner, intensityBlockPropertyDescriptor, intensityBlockPropertyDescriptor.InitialValue);
        }

        /// <summary>
        /// Copies the source's data types, removes this type and adds the source's own type. The
        /// start value is always HdrIntensity.None; any range attribute is copied with the other
        /// attributes but not applied to that value.
        /// </summary>
        public override BlockPropertyDescriptor ConvertToPropertyCapableDataType(BlockPropertyDescriptor source)
        {
            HashSet<IBlockDataType> newDataTypes = source.DataTypes != null ? new HashSet<IBlockDataType>(source.DataTypes) : new HashSet<IBlockDataType>();
            newDataTypes.Remove(this);
            newDataTypes.Add(source.Type);

            var newDesc = new HdrIntensityBlockPropertyDescriptor(source.Identifier,
                                                                  source.DisplayName,
                                                                  HdrIntensity.None,
                                                                  source.Access,
                                                                  source.Description,
                                                                  source.Category,
                                                                  newDataTypes.ToArray());
            newDesc.SetAttributes(source.GetAttributes());
            return newDesc;
        }
    }
}
