namespace SympholightCore.Workflow.Model.DataTypes
{
    /// <summary>
    /// The broad kind of value a block data type holds.
    /// </summary>
    public enum BlockDataTypeCategory
    {
        Bool,
        Number,
        Text,
        Object
    }
}
