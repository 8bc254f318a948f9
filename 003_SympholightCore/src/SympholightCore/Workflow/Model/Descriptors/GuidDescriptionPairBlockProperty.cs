/*
 * Exposes the shared GuidDescriptionPairBlockDataType instance as the data type for
 * GuidDescriptionPair properties.
 */
using Torverex.Base.Data;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors
{
    internal static class GuidDescriptionPairBlockProperty
    {
        public static readonly ValueTypeBlockDataType<GuidDescriptionPair> Type = GuidDescriptionPairBlockDataType.Instance;
    }
}
