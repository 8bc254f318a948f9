/*
 * Two color picker shapes, each with display text in its Description attribute.
 */
using System.ComponentModel;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
    public enum ApColorPickerShapeMode
    {
        [Description("Round Rectangle")] RoundRectangle,
        [Description("Box")] Box
    }
}
