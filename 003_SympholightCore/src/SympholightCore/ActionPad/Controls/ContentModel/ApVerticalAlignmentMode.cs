/*
 * Vertical alignments; Center is shown as "Middle", while Top and Bottom keep their names as
 * display text.
 */
using System.ComponentModel;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
    public enum ApVerticalAlignmentMode
    {
        [Description("Top")] Top,
        [Description("Middle")] Center,
        [Description("Bottom")] Bottom
    }
}
