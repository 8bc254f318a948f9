using A;

namespace SympholightCore.Workflow.Model.DataTypes
{
    /// <summary>
    /// Names of block data types, as saved with ports and properties.
    /// </summary>
    internal static class DataTypeIdentifiers
    {
        public static readonly string StringBlockDataType = OPS.K(10299);

        /// <summary>The name the serializable data type is saved under (the same lookup number as its other copy).</summary>
        public static readonly string Serializable = OPS.K(9982);

        public static readonly string StringDescriptionPair = typeof(Torverex.Base.Data.StringDescriptionPair).Name;

        public static readonly string GuidDescriptionPair = typeof(Torverex.Base.Data.GuidDescriptionPair).Name;

        public static readonly string IndexDescriptionPair = typeof(Torverex.Base.Data.IndexDescriptionPair).Name;

        /// <summary>The name the time/value schedule type is saved under, as its other copy names it.</summary>
        public static readonly string TimeValuePairArray = "SympholightCore.TimeValueArray";
    }
}
