/*
 * Image arrangement modes whose Description attributes hold display text, so Repeat shows as
 * "Tile".
 */
using System.ComponentModel;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
    public enum ApArrangementMode
    {
        [Description("Tile")] Repeat,
        [Description("Stretch")] Stretch,
        [Description("Fit to Content")] Fit,
        [Description("Original")] Original
    }
}
