namespace SympholightCore.Properties
{
    /// <summary>
    /// The texts the astronomic blocks show as their block information. The product's text table
    /// is not in this tree: each text gives back its own key, as the other missing text tables do.
    /// </summary>
    internal static class ProvidentiaLumenResources
    {
        internal static string OffsetPlusInfo => nameof(OffsetPlusInfo);

        internal static string OffsetMinusInfo => nameof(OffsetMinusInfo);

        internal static string NextEventInfoFormat => nameof(NextEventInfoFormat);

        internal static string NextEventMinAdditionalInfoFormat => nameof(NextEventMinAdditionalInfoFormat);

        internal static string NextEventMaxAdditionalInfoFormat => nameof(NextEventMaxAdditionalInfoFormat);

        internal static string NoNextEventInformationFormat => nameof(NoNextEventInformationFormat);
    }
}
