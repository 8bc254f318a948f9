namespace SympholightCore.Workflow.Model.DataTypes
{
    /// <summary>
    /// Turns design-time values of a block data type into text and back.
    /// </summary>
    public interface IDesignTimeBlockDataType<TDesignTimeValueType> : IBlockDataType
    {
        string GetTextValueForDesignTime(TDesignTimeValueType value);
        bool ParseTextValueForDesignTime(string textValue, TDesignTimeValueType fallbackValue, out TDesignTimeValueType value);
    }
}
