using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace Torverex.Modules.Dali
{
    /// <summary>
    /// Data types of DALI values on workflow ports and properties.
    /// </summary>
    internal static class DaliBlockDataTypes
    {
        /// <summary>
        /// A DALI intensity: a light level in percent (0 to 100), carried as a double.
        /// </summary>
        public static readonly IBlockDataType DaliIntensityDataType = SympholightCore.Content.Workflow.DoubleDataType.Instance;
    }
}
