namespace SympholightCore.Workflow.Model.Descriptors
{
    using A;

    using SympholightCore.Workflow.Model.DataTypes;

    /// <summary>Defines a specialized <see cref="T:SympholightCore.Workflow.Model.Descriptors.DataPortDescriptor`2" /> for generalized boolean values.</summary>
    public sealed class BoolPortDescriptor : DataPortDescriptor<bool, bool>
    {
        /// <summary>Initializes a new instance of the <see cref="T:SympholightCore.Workflow.Model.Descriptors.BoolPortDescriptor" /> class.</summary>
        /// <param name="identifier">Inherited from <see cref="P:SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor.Identifier" />.</param>
        /// <param name="displayName">Inherited from <see cref="P:SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor.DisplayName" />.</param>
        /// <param name="direction">The direction of this port.</param>
        /// <param name="portModes">The allowed <see cref="T:SympholightCore.Workflow.Model.Descriptors.AllowedPortModes" /> of this port.</param>
        /// <param name="category">Inherited from <see cref="P:SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor.Category" />.</param>
        /// <param name="minimumVectorSize">The minimum <see cref="P:SympholightCore.Workflow.Model.IDesignTimeDataPort.VectorSize" /> that this port is allowed to have. Defaults to <c>1</c> (declared as a scalar value);</param>
        /// <param name="maximumVectorSize">The maximum <see cref="P:SympholightCore.Workflow.Model.IDesignTimeDataPort.VectorSize" /> that this port is allowed to have. Defaults to <c>1</c> (declared as a scalar value)</param>
        public BoolPortDescriptor(string identifier, string displayName, PortDirection direction, AllowedPortModes portModes = AllowedPortModes.Both, string category = null, int minimumVectorSize = 1, int maximumVectorSize = 1, string internalUuid = null)
            : base(identifier, displayName, direction, portModes, category, minimumVectorSize, maximumVectorSize, new IBlockDataType[] { ZNX.E })
        {
            InternalUuid = internalUuid;
        }
    }
}
