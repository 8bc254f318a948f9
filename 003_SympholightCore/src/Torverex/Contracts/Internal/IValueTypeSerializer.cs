namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// Writes values of a type as text and reads them back.
    /// </summary>
    public interface IValueTypeSerializer<T>
    {
        string GetTextValue(T value);

        /// <summary>
        /// Returns false when the text cannot be read; value is then the fallback value.
        /// </summary>
        bool ParseTextValue(string textValue, bool requiresValue, T fallbackValue, out T value);
    }
}
