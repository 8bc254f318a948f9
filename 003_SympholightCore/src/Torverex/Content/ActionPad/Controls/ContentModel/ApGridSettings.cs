using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// The editing grid of a tab: whether it is shown, whether controls snap to it, and its cell
	/// size in pixels.
	/// </summary>
	public static class ApGridSettings
	{
		public static readonly BoolPropertyDescriptor PropertyShowGrid = new BoolPropertyDescriptor("ShowGrid", "Show Grid",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, "Whether the grid is shown while editing.");

		public static readonly BoolPropertyDescriptor PropertySnapToGrid = new BoolPropertyDescriptor("SnapToGrid", "Snap to Grid",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, "Whether controls snap to the grid while editing.");

		public static readonly IntPropertyDescriptor PropertyGridWidth = new IntPropertyDescriptor("GridWidth", "Grid Width",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, 10, "The width of a grid cell in pixels.");

		public static readonly IntPropertyDescriptor PropertyGridHeight = new IntPropertyDescriptor("GridHeight", "Grid Height",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, 10, "The height of a grid cell in pixels.");

		public static readonly ContentClass Class = new ContentClass("ApGridSettings", "Grid Settings", "The editing grid of an ActionPad tab.",
			new ContentObjectPropertyDescriptor[]
			{
				PropertyShowGrid.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertySnapToGrid.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyGridWidth.AddAttributes(new ContentObjectPropertyInspectableAttribute(), new ContentObjectPropertyValueRangeAttribute(1, 200)),
				PropertyGridHeight.AddAttributes(new ContentObjectPropertyInspectableAttribute(), new ContentObjectPropertyValueRangeAttribute(1, 200))
			}, null);
	}
}
