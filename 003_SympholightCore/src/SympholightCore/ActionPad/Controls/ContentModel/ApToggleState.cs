using System.ComponentModel;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
    /// <summary>
    /// Whether a toggle button is on (active), off (inactive), or not yet set.
    /// </summary>
    public enum ApToggleState
    {
        [Description("No State")] NoState,
        [Description("Active")] ActiveState,
        [Description("Inactive")] InactiveState
    }
}
