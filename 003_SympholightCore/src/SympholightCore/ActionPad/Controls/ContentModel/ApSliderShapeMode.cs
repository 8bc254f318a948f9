using System.ComponentModel;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
    /// <summary>
    /// The shape of a slider's track and thumb: square ends or round ends (a pill).
    /// </summary>
    public enum ApSliderShapeMode
    {
        [Description("Box")] Box,
        [Description("Pill")] Pill
    }
}
