using System.ComponentModel;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
    /// <summary>
    /// Selects whether the inactive or active look is previewed.
    /// </summary>
    public enum ApPreviewMode
    {
        [Description("Inactive")] Inactive,
        [Description("Active")] Active,
        /// <summary>
        /// Shows saved before content model version 4 stored it as "Button..."; ContentModelUpdaterV3
        /// renames those values to it.
        /// </summary>
        [Description("Button")] ApButton
    }
}
