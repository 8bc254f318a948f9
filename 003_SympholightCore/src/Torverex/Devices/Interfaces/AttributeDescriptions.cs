namespace Torverex.Devices.Interfaces
{
    /// <summary>
    /// Display texts of device attributes. The table of texts is not part of this source tree, so a
    /// text is the name of its key (as <see cref="Contracts.Internal.Configuration.LocalizationStrings"/>).
    /// </summary>
    public static class AttributeDescriptions
    {
        public static string DaliLineInputType => nameof(DaliLineInputType);
    }
}
