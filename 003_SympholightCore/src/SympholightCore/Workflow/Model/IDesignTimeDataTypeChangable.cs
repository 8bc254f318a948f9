using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// A port or property whose data type can be switched among those its descriptor allows.
    /// </summary>
    public interface IDesignTimeDataTypeChangable
    {
        IBlockDataType[] AvailableDataTypes { get; }
        IBlockDataType CurrentDataType { get; set; }
    }
}
