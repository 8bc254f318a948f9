using System.Collections.Generic;

namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// Writes array values as one text per element and reads them back.
    /// </summary>
    public interface IArrayValueTypeSerializer<T>
    {
        IList<string> GetTextValues(T values);

        bool ParseTextValues(IReadOnlyList<string> textValues, bool requiresValue, T fallbackValue, out T value);
    }
}
