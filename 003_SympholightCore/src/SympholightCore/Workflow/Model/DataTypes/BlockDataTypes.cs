namespace SympholightCore.Workflow.Model.DataTypes
{
    /// <summary>
    /// Data types with a special meaning.
    /// </summary>
    internal static class BlockDataTypes
    {
        /// <summary>
        /// The type of a property whose real type is not known.
        /// </summary>
        public static readonly IBlockDataType Unknown = IgnoreType.Instance;

        /// <summary>
        /// No additional data types.
        /// </summary>
        public static readonly IBlockDataType[] Empty = new IBlockDataType[0];
    }
}
