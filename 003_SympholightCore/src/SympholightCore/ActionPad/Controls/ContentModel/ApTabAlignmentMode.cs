/*
 * Tab background image styles; the members of ApArrangementMode plus FitSr, shown as "Fit to
 * Screen Resolution", and stored by ApTabImpl as BackgroundImageStyleMode.
 */
using System.ComponentModel;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
    public enum ApTabAlignmentMode
    {
        [Description("Tile")] Repeat,
        [Description("Stretch")] Stretch,
        [Description("Fit to Content")] Fit,
        [Description("Fit to Screen Resolution")] FitSr,
        [Description("Original")] Original
    }
}
