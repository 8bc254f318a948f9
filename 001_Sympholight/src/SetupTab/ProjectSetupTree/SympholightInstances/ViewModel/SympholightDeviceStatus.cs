/*
 * The connection and running states of an instance. Only the first five members carry Description
 * text for display.
 */
using System.ComponentModel;

namespace Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.ViewModel
{
    public enum SympholightDeviceStatus
    {
        [Description("No status")]
        None,

        [Description("No devices connected")]
        NoDevicesConnected,

        [Description("Devices connected partially")]
        PartialDevicesConnected,

        [Description("All devices connected")]
        AllDevicesConnected,

        [Description("Instance is muted")]
        SearchDisabled,

        /// <summary>
        /// These members have no Description attribute, so a lookup of that attribute finds none
        /// for them.
        /// </summary>
        NewEngine,

        Unloaded,

        RunningWithoutBlocks,

        RunningWithOwnBlocks,

        RunningWithSharedBlocks,

        RunningWithShowLicenseShared,
    }
}
