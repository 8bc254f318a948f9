using System.IO;

namespace Torverex.Base.Protection
{
    /// <summary>
    /// What the admin pages read from and write to a HASP dongle beyond the licence level: its
    /// id, its current limits and features, its credits, order strings for an upgrade and the
    /// upgrade file itself. Registered only where such a dongle is served; the pages leave their
    /// dongle fields empty when it can't be resolved.
    /// </summary>
    public interface IHaspExtendedAccess
    {
        /// <summary>
        /// The id of the dongle; null when none answers.
        /// </summary>
        uint? GetDongleId();

        /// <summary>
        /// False when the dongle can't be read (the out values are then meaningless).
        /// </summary>
        bool GetCurrentInformation(out bool clientSessionActivated, out bool protocolEngineCheckPerformed, out int maxAllowedEbusNodes, out int maxLedPoints, out int maxMrgbcwDevices, out int degreeOfProtection, out ulong features);

        /// <summary>
        /// The credits of the dongle and how long they last; false when the dongle can't be read.
        /// </summary>
        bool GetCurrentInformation(out bool noCredits, out bool expired, out int daysRemaining, out int hoursRemaining, out int minutesRemaining, out int credits);

        /// <summary>
        /// The order string for more nodes, LED points or features on the dongle with that id.
        /// </summary>
        string GenerateCreditsFeaturesOrderString(uint dongleId, ushort currentMaxAllowedEbusNodes, ushort currentMaxLedPoints, ulong currentFeatures, ushort additionalLedPoints, ushort additionalEbusNodes, ulong additionalFeatures);

        /// <summary>
        /// Writes an upgrade file to the dongle; false with the reason when it is refused.
        /// </summary>
        bool SetCreditsFromUpgradeFile(Stream upgradeFile, out string errorMessage);
    }
}
