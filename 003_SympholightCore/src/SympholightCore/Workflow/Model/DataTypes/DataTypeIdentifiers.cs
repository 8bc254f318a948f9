using A;

namespace SympholightCore.Workflow.Model.DataTypes
{
    /// <summary>
    /// Names of block data types, as saved with ports and properties.
    /// </summary>
    internal static class DataTypeIdentifiers
    {
        public static readonly string StringBlockDataType = OPS.K(10299);

        public static readonly string StringDescriptionPair = typeof(Torverex.Base.Data.StringDescriptionPair).Name;
    }
}
