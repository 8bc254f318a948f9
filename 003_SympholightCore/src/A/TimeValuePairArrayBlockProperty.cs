/*
 * Exposes the TimeValuePair array value data type through one static read-only field.
 */
using SympholightCore.Workflow.Model.DataTypes;

namespace A;

internal static class TimeValuePairArrayBlockProperty
{
    public static readonly ValueTypeBlockDataType<TimeValuePair[]> DataType = YEM.la;
}
