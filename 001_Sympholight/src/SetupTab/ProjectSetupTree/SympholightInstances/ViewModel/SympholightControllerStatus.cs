/*
 * Lists the connection states of a controller instance; each value's Description attribute holds
 * its display text.
 */
using System.ComponentModel;

namespace Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.ViewModel
{
    public enum SympholightControllerStatus
    {
        [Description("No status")]
        None,

        [Description("No controllers connected")]
        NoControllersConnected,

        [Description("Controllers connected partially")]
        PartialControllersConnected,

        [Description("All controllers connected")]
        AllControllersConnected,

		/// <summary>
		/// The display text for SearchDisabled describes a muted instance.
		/// </summary>
		[Description("Instance is muted")]
		SearchDisabled
    }
}
