using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// How a button writes its text: colors when pressed (on) and released (off), style,
	/// alignment, wrapping, padding, and the tool tip shown over it.
	/// </summary>
	public static class ApTextSettings
	{
		private static readonly EnumPropertyType<ApLineFormatMode> ApLineFormatModeType = new EnumPropertyType<ApLineFormatMode>("ApLineFormatMode");

		public static readonly ProPhotoColorPropertyDescriptor PropertyActiveTextColor = new ProPhotoColorPropertyDescriptor("ActiveTextColor", "Active Text Color",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ProPhotoColors.Black, "The color of the text while the button is pressed or on.");

		public static readonly ProPhotoColorPropertyDescriptor PropertyInactiveTextColor = new ProPhotoColorPropertyDescriptor("InactiveTextColor", "Inactive Text Color",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ProPhotoColors.Black, "The color of the text while the button is released or off.");

		public static readonly BoolPropertyDescriptor PropertyBold = new BoolPropertyDescriptor("Bold", "Bold",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, "Whether the text is bold.");

		public static readonly BoolPropertyDescriptor PropertyItalic = new BoolPropertyDescriptor("Italic", "Italic",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, "Whether the text is italic.");

		public static readonly BoolPropertyDescriptor PropertyEllipsis = new BoolPropertyDescriptor("Ellipsis", "Ellipsis",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, "Whether text that does not fit ends in an ellipsis.");

		public static readonly EnumPropertyDescriptor<ApLineFormatMode> PropertyLineFormat = new EnumPropertyDescriptor<ApLineFormatMode>("LineFormat", "Line Format",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ApLineFormatModeType, ApLineFormatMode.MultiLine, "Whether the text stays on one line or wraps.");

		public static readonly EnumPropertyDescriptor<ApHorizontalAlignmentMode> PropertyTextHAlign = new EnumPropertyDescriptor<ApHorizontalAlignmentMode>("TextAlignH", "Text Alignment (H)",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, Conversions.ApHorizontalAlignemntModeConversion, ApHorizontalAlignmentMode.Center, "The horizontal alignment of the text.");

		public static readonly EnumPropertyDescriptor<ApVerticalAlignmentMode> PropertyTextVAlign = new EnumPropertyDescriptor<ApVerticalAlignmentMode>("TextAlignV", "Text Alignment (V)",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, Conversions.ApVerticalAlignmentModeConversion, ApVerticalAlignmentMode.Center, "The vertical alignment of the text.");

		public static readonly Thickness2DPropertyDescriptor PropertyTextPadding = new Thickness2DPropertyDescriptor("TextPadding", "Text Padding",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, Thickness2D.Empty, "The space between the text and the button's edge.");

		public static readonly StringPropertyDescriptor PropertyToolTip = new StringPropertyDescriptor("ToolTip", "Tool Tip",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, "", "The text shown over the button.");
	}
}
