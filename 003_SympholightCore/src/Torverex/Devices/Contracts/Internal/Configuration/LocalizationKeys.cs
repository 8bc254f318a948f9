namespace Torverex.Devices.Contracts.Internal.Configuration
{
    /// <summary>
    /// The keys of the texts <see cref="LocalizationStrings"/> looks up (the ones the code asks for).
    /// </summary>
    public enum LocalizationKeys
    {
        CommandModifyAttribute
    }
}
