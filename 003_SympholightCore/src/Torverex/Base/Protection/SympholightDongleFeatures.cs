using System;

namespace Torverex.Base.Protection
{
    /// <summary>
    /// The features a dongle grants, as flags. Which bit of the dongle's feature mask stands for
    /// which feature is not part of this source tree: these numbers are this tree's own, and no
    /// mask read from a dongle is mapped onto them.
    /// </summary>
    [Flags]
    public enum SympholightDongleFeatures : ulong
    {
        None = 0x0,
        PanelX = 0x1,
        MqttSupport = 0x2
    }
}
