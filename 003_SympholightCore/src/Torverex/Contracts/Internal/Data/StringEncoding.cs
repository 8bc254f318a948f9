namespace Torverex.Contracts.Internal.Data
{
    /// <summary>
    /// How the bytes of a network or serial message are turned into text: the system's ANSI code
    /// page, ASCII, UTF-8, or the bytes written as hexadecimal.
    /// </summary>
    public enum StringEncoding
    {
        Ansi,
        Ascii,
        Utf8,
        Hex
    }
}
