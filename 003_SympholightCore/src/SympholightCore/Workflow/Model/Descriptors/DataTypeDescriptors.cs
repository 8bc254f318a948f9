using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors
{
    /// <summary>
    /// Data types of the device switch blocks' ports: a DMX slot value arrives on a 64-bit integral
    /// port (the type of <see cref="Int64PortDescriptor"/>).
    /// </summary>
    public static class DataTypeDescriptors
    {
        public static readonly IBlockDataType DmxValue = A.SNX.E;
    }
}
