using Torverex.Content.Model;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// The property types of the ActionPad's enum properties, one per enum, named after it.
	/// </summary>
	public static class Conversions
	{
		public static readonly EnumPropertyType<ApWorkAreaMode> ApWorkAreaModeConversion = new EnumPropertyType<ApWorkAreaMode>("ApWorkAreaMode");
		public static readonly EnumPropertyType<ApHorizontalAlignmentMode> ApHorizontalAlignemntModeConversion = new EnumPropertyType<ApHorizontalAlignmentMode>("ApHorizontalAlignmentMode");
		public static readonly EnumPropertyType<ApVerticalAlignmentMode> ApVerticalAlignmentModeConversion = new EnumPropertyType<ApVerticalAlignmentMode>("ApVerticalAlignmentMode");
		public static readonly EnumPropertyType<ApTabAlignmentMode> ApTabAlignmentModeConversion = new EnumPropertyType<ApTabAlignmentMode>("ApTabAlignmentMode");
		public static readonly EnumPropertyType<ApShapeMode> ApShapeModeConversion = new EnumPropertyType<ApShapeMode>("ApShapeMode");
	}
}
