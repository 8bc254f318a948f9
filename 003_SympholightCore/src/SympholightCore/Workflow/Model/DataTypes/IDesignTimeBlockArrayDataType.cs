using System.Collections.Generic;

namespace SympholightCore.Workflow.Model.DataTypes
{
    /// <summary>
    /// A design-time data type whose values are saved as a list of texts, one per element.
    /// </summary>
    public interface IDesignTimeBlockArrayDataType<TDesignTimeValueType> : IDesignTimeBlockDataType<TDesignTimeValueType>
    {
        IList<string> GetTextValuesForDesignTime(TDesignTimeValueType value);
        bool ParseTextValuesForDesignTime(IReadOnlyList<string> textValues, TDesignTimeValueType fallbackValue, out TDesignTimeValueType value);
    }
}
