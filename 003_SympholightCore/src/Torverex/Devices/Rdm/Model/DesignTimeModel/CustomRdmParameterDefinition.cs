namespace Torverex.Devices.Rdm.Model.DesignTimeModel
{
    /// <summary>
    /// Manufacturer-specific RDM parameters: their element identifiers carry this prefix, and they
    /// are in no lookup table (their default priority is <c>Default</c>).
    /// </summary>
    public static class CustomRdmParameterDefinition
    {
        public const string CUSTOM_PARAMETER_PREFIX = "Custom";
    }
}
