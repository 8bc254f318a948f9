using System.IO;

namespace Torverex.Base.Protection.Pic
{
    /// <summary>
    /// What the admin pages read from and write to the protection chip of a device (the
    /// alternative to a HASP dongle): its hardware id, limits, features and credits, order
    /// strings and upgrade files. Registered only where such a chip is served.
    /// </summary>
    public interface IPicExtendedAccess
    {
        string GetHardwareId();

        /// <summary>
        /// False when the chip can't be read.
        /// </summary>
        bool GetCurrentInformation(out int maxAllowedEbusNodes, out int maxLedPoints, out ulong features);

        bool GetCurrentInformation(out int maxAllowedEbusNodes, out int credits);

        string GenerateOrderString(ushort currentMaxAllowedEbusNodes, ushort currentMaxLedPoints, ulong currentFeatures, ushort additionalLedPoints, ushort additionalEbusNodes, ulong additionalFeatures);

        bool SetCreditsFromUpgradeFile(Stream upgradeFile, out string errorMessage);
    }
}
