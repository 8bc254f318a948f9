/*
 * What a DALI observer block watches: every device, one device or one group. The values are
 * explicit, 0 to 2.
 */
using System.ComponentModel;

namespace SympholightCore.Workflow.Blocks.Dali.Model
{
    public enum DaliObserverBlockTarget
    {
        [Description("All DALI Devices")]
        AllDaliDevices = 0,

        [Description("DALI Device")]
        DaliDevice = 1,

        [Description("DALI Group")]
        DaliGroup = 2
    }
}
