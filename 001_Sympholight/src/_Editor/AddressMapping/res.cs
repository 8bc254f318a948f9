namespace Sympholight._Editor.AddressMapping
{
    /// <summary>
    /// Texts of the address mapping, looked up by number. The table of texts is not part of this
    /// source tree, so a text is its number.
    /// </summary>
    internal static class res
    {
        internal static string _2941 => "2941";

        internal static string _3177 => "3177";

        internal static string _3257 => "3257";
    }
}
