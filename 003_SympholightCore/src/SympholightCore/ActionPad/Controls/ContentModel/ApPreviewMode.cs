using System.ComponentModel;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
    /// <summary>
    /// Selects whether the inactive or active look is previewed.
    /// </summary>
    public enum ApPreviewMode
    {
        [Description("Inactive")] Inactive,
        [Description("Active")] Active
    }
}
