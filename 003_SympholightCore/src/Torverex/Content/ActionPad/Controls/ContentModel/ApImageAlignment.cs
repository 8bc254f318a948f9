using Torverex.Content.Model;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// How a button's two background images (pressed or on, released or off) sit in it.
	/// </summary>
	public static class ApImageAlignment
	{
		private static readonly EnumPropertyType<ApArrangementMode> ApArrangementModeType = new EnumPropertyType<ApArrangementMode>("ApArrangementMode");

		public static readonly EnumPropertyDescriptor<ApHorizontalAlignmentMode> PropertyActiveBackgroundImageHAlign = new EnumPropertyDescriptor<ApHorizontalAlignmentMode>("ActiveBackgroundImageHAlign", "Active Image Alignment (H)",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, Conversions.ApHorizontalAlignemntModeConversion, ApHorizontalAlignmentMode.Center, "The horizontal alignment of the active background image.");

		public static readonly EnumPropertyDescriptor<ApVerticalAlignmentMode> PropertyActiveBackgroundImageVAlign = new EnumPropertyDescriptor<ApVerticalAlignmentMode>("ActiveBackgroundImageVAlign", "Active Image Alignment (V)",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, Conversions.ApVerticalAlignmentModeConversion, ApVerticalAlignmentMode.Center, "The vertical alignment of the active background image.");

		public static readonly EnumPropertyDescriptor<ApArrangementMode> PropertyActiveBackgroundImageStyle = new EnumPropertyDescriptor<ApArrangementMode>("ActiveBackgroundImageStyle", "Active Image Style",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ApArrangementModeType, ApArrangementMode.Fit, "How the active background image fills the button.");

		public static readonly EnumPropertyDescriptor<ApHorizontalAlignmentMode> PropertyInactiveBackgroundImageHAlign = new EnumPropertyDescriptor<ApHorizontalAlignmentMode>("InactiveBackgroundImageHAlign", "Inactive Image Alignment (H)",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, Conversions.ApHorizontalAlignemntModeConversion, ApHorizontalAlignmentMode.Center, "The horizontal alignment of the inactive background image.");

		public static readonly EnumPropertyDescriptor<ApVerticalAlignmentMode> PropertyInactiveBackgroundImageVAlign = new EnumPropertyDescriptor<ApVerticalAlignmentMode>("InactiveBackgroundImageVAlign", "Inactive Image Alignment (V)",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, Conversions.ApVerticalAlignmentModeConversion, ApVerticalAlignmentMode.Center, "The vertical alignment of the inactive background image.");

		public static readonly EnumPropertyDescriptor<ApArrangementMode> PropertyInactiveBackgroundImageStyle = new EnumPropertyDescriptor<ApArrangementMode>("InactiveBackgroundImageStyle", "Inactive Image Style",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ApArrangementModeType, ApArrangementMode.Fit, "How the inactive background image fills the button.");
	}
}
