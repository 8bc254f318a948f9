/*
 * Slider orientations, Auto, Horizontal or Vertical, each with display text in a Description
 * attribute.
 */
using System.ComponentModel;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
    public enum ApSliderOrientationMode
    {
        [Description("Auto")] Auto,
        [Description("Horizontal")] Horizontal,
        [Description("Vertical")] Vertical
    }
}
