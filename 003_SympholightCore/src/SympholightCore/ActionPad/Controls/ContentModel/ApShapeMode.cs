/*
 * Control shape modes whose display text can differ from member names: Ellipse shows as "Disc" and
 * RoundRectangle3D as "3D Round Rectangle".
 */
using System.ComponentModel;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
    public enum ApShapeMode
    {
        [Description("Round Rectangle")] RoundRectangle,
        [Description("Box")] Box,
        [Description("3D Round Rectangle")] RoundRectangle3D,
        [Description("3D Box")] Box3D,
        [Description("Disc")] Ellipse,
        [Description("Pin")] Pin
    }
}
