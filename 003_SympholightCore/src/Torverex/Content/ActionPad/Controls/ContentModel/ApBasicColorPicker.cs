using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;
using Torverex.Scripting.Compatibility;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// The base of the color pickers: the color picked, the same color as HSV text, the background
	/// of the palette and its shape.
	/// </summary>
	public static class ApBasicColorPicker
	{
		public static readonly ProPhotoColorPropertyDescriptor PropertyColor = new ProPhotoColorPropertyDescriptor("Color", "Color",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ProPhotoColors.White, "The color the picker stands at.");

		public static readonly StringPropertyDescriptor PropertyHsv = new StringPropertyDescriptor("Hsv", "Hsv",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, "", "The picked color as the ActionPad page sends it (hue, saturation, value).");

		public static readonly ProPhotoGradientPropertyDescriptor PropertyBackground = new ProPhotoGradientPropertyDescriptor("Background", "Background",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ProPhotoGradient.GrayGradient, "The background of the palette.");

		private static readonly EnumPropertyType<ApColorPickerShapeMode> ApColorPickerShapeModeType = new EnumPropertyType<ApColorPickerShapeMode>("ApColorPickerShapeMode");

		public static readonly EnumPropertyDescriptor<ApColorPickerShapeMode> PropertyShape = new EnumPropertyDescriptor<ApColorPickerShapeMode>("Shape", "Shape",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ApColorPickerShapeModeType, ApColorPickerShapeMode.RoundRectangle, "The shape of the palette.");

		public static readonly ContentClass Class = new ContentClass("ApBasicColorPicker", "Basic Color Picker", "Base of the color pickers.",
			ApControl.Class, new ContentObjectPropertyDescriptor[]
			{
				PropertyColor.AddAttributes(new ContentObjectPropertyInspectableAttribute(), new ContentObjectPropertyPublishedAttribute()),
				PropertyHsv.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyBackground.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyShape.AddAttributes(new ContentObjectPropertyInspectableAttribute())
			}, null);
	}
}
