using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// Where a control stands on its tab: the position of its top left corner and its size in
	/// pixels, its stacking order and whether it is shown. Every control has these (ApControl's
	/// class lists them).
	/// </summary>
	public static class ApRect
	{
		public static readonly Size2DPropertyDescriptor PropertyPosition = new Size2DPropertyDescriptor("Position", "Position",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, new Size2D(0, 0), "The position of the control's top left corner on the tab.");

		public static readonly Size2DPropertyDescriptor PropertySize = new Size2DPropertyDescriptor("Size", "Size",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, new Size2D(100, 40), "The width and height of the control.");

		public static readonly IntPropertyDescriptor PropertyZIndex = new IntPropertyDescriptor("ZIndex", "Z-Index",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0, "The stacking order: controls with a higher value cover those below.");

		public static readonly BoolPropertyDescriptor PropertyVisible = new BoolPropertyDescriptor("Visible", "Visible",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, true, "Whether the control is shown.");
	}
}
