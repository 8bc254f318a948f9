namespace SympholightCore.Workflow.Model.DataTypes
{
    /// <summary>
    /// Turns runtime values of a block data type into text and back.
    /// </summary>
    public interface IRuntimeBlockDataType<TRuntimeValueType> : IBlockDataType
    {
        string GetTextValueForRuntime(TRuntimeValueType value);
        bool ParseTextValueForRuntime(string textValue, TRuntimeValueType fallbackValue, out TRuntimeValueType value);
    }
}
