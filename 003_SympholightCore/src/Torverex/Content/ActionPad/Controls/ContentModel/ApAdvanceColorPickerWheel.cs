using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;
using Torverex.Scripting.Compatibility;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// What the color wheel adds to a mapped color picker: a preview of the picked color, the
	/// color of its border and the width of its ring.
	/// </summary>
	public static class ApAdvanceColorPickerWheel
	{
		public static readonly BoolPropertyDescriptor PropertyShowPreview = new BoolPropertyDescriptor("ShowPreview", "Show Preview",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, true, "Whether the picked color is shown in the middle of the wheel.");

		public static readonly ProPhotoColorPropertyDescriptor PropertyBorderColor = new ProPhotoColorPropertyDescriptor("BorderColor", "Border Color",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ProPhotoColors.White, "The color of the wheel's border.");

		public static readonly IntPropertyDescriptor PropertyRingWidth = new IntPropertyDescriptor("RingWidth", "Ring Width",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, 20, "The width of the ring in pixels.");

		public static readonly ContentClass Class = new ContentClass("ApAdvanceColorPickerWheel", "Color Picker Wheel", "Base of the color wheels.",
			ApAdvanceColorPicker.Class, new ContentObjectPropertyDescriptor[]
			{
				PropertyShowPreview.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyBorderColor.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyRingWidth.AddAttributes(new ContentObjectPropertyInspectableAttribute(), new ContentObjectPropertyValueRangeAttribute(1, 200))
			}, null);
	}
}
