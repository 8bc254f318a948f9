namespace SympholightCore.Workflow.Model.Descriptors
{
    using System;

    using A;

    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model.DataTypes;

    /// <summary>Defines a specialized <see cref="T:SympholightCore.Workflow.Model.Descriptors.DataPortDescriptor" /> for generalized data values.</summary>
    public sealed class DynamicPortDescriptor : DataPortDescriptor
    {
        /// <summary>Initializes a new instance of the <see cref="T:SympholightCore.Workflow.Model.Descriptors.DynamicPortDescriptor" /> class.</summary>
        /// <param name="identifier">Inherited from <see cref="P:SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor.Identifier" />.</param>
        /// <param name="displayName">Inherited from <see cref="P:SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor.DisplayName" />.</param>
        /// <param name="direction">The direction of this port.</param>
        /// <param name="portModes">The allowed <see cref="T:SympholightCore.Workflow.Model.Descriptors.AllowedPortModes" /> of this port.</param>
        /// <param name="category">Inherited from <see cref="P:SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor.Category" />.</param>
        /// <param name="minimumVectorSize">The minimum <see cref="P:SympholightCore.Workflow.Model.IDesignTimeDataPort.VectorSize" /> that this port is allowed to have. Defaults to <c>1</c> (declared as a scalar value);</param>
        /// <param name="maximumVectorSize">The maximum <see cref="P:SympholightCore.Workflow.Model.IDesignTimeDataPort.VectorSize" /> that this port is allowed to have. Defaults to <c>1</c> (declared as a scalar value)</param>
        /// <param name="dataTypes">Any number of <see cref="T:SympholightCore.Workflow.Model.DataTypes.IBlockDataType" />s this dynamic data type may return</param>
        public DynamicPortDescriptor(string identifier, string displayName, PortDirection direction, AllowedPortModes portModes = AllowedPortModes.Both, string category = null, int minimumVectorSize = 1, int maximumVectorSize = 1, params IBlockDataType[] dataTypes)
            : base(identifier, displayName, direction, portModes, category, minimumVectorSize, maximumVectorSize, dataTypes)
        {
            // The base constructor has already run with dataTypes by the time this check happens,
            // so a null array reaches the base before it is rejected here.
            if (dataTypes == null)
            {
                throw new ArgumentNullException(UPJ.E(10420));
            }

            // A dynamic port needs at least one candidate data type, because E casts the DataType
            // of this descriptor to IRuntimeBlockDataType to build its runtime port.
            if (dataTypes.Length == 0)
            {
                throw new ArgumentException(UPJ.E(10439), UPJ.E(10420));
            }
        }

        /// <summary>Initializes a new instance of the <see cref="T:SympholightCore.Workflow.Model.Descriptors.DynamicPortDescriptor" /> class.</summary>
        /// <param name="identifier">Inherited from <see cref="P:SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor.Identifier" />.</param>
        /// <param name="displayName">Inherited from <see cref="P:SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor.DisplayName" />.</param>
        /// <param name="direction">The direction of this port.</param>
        /// <param name="portModes">The allowed <see cref="T:SympholightCore.Workflow.Model.Descriptors.AllowedPortModes" /> of this port.</param>
        /// <param name="category">Inherited from <see cref="P:SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor.Category" />. Defaults to <c>null</c>.</param>
        /// <param name="dataTypes">Any number of <see cref="T:SympholightCore.Workflow.Model.DataTypes.IBlockDataType" />s this dynamic data type may return</param>
        public DynamicPortDescriptor(string identifier, string displayName, PortDirection direction, AllowedPortModes portModes = AllowedPortModes.Both, string category = null, params IBlockDataType[] dataTypes)
            : this(identifier, displayName, direction, portModes, category, 1, 1, dataTypes)
        {
        }

        /// <summary>Creates the design-time port for this descriptor.</summary>
        /// <param name="owner">The design-time block this port belongs to.</param>
        /// <returns>An <see cref="T:SympholightCore.Workflow.Model.IDesignTimePort" /> instance for this descriptor.</returns>
        public override IDesignTimePort CreateDesignTimePort(IDesignTimeBlock owner)
        {
            return new DesignTimeDynamicDataPort(this, owner);
        }

        /// <summary>
        /// Builds the runtime port for an explicitly chosen data type. Passing null falls back to
        /// the descriptor's own DataType. Every data type used here must implement IRuntimeBlockDataType, or the cast
        /// throws InvalidCastException.
        /// </summary>
        internal RuntimePort E(RuntimeBlock block, IBlockDataType dataType, IPortAttribute[] attributes)
        {
            if (dataType != null)
            {
                return ((IRuntimeBlockDataType)dataType).K(block, (IPortDescriptor)this, attributes);
            }

            return this.CreateRuntimePortInstance(block, attributes);
        }

        /// <summary>
        /// Default path: the runtime port is made by the descriptor's DataType.
        /// </summary>
        internal override RuntimePort CreateRuntimePortInstance(RuntimeBlock block, IPortAttribute[] attributes)
        {
            return this.DataType.CreateRuntimeInstance(block, this, attributes);
        }
    }
}
