using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;
using Torverex.Scripting.Compatibility;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// What push and toggle buttons share: their text in the released and pressed state, whether
	/// they can be used, their look (backgrounds, border, font, shape; the text settings and
	/// background images are listed here too) and the state they show.
	/// </summary>
	public static class ApButtonSettings
	{
		public static readonly StringPropertyDescriptor PropertyText = new StringPropertyDescriptor("Text", "Text",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, "", "The text of the button.");

		public static readonly StringPropertyDescriptor PropertyActiveText = new StringPropertyDescriptor("ActiveText", "Active Text",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, "", "The text of the button while it is pressed or on.");

		public static readonly BoolPropertyDescriptor PropertyEnable = new BoolPropertyDescriptor("Enable", "Enable",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, true, "Whether the button can be used.");

		private static readonly EnumPropertyType<ApShapeMode> ApShapeModeType = new EnumPropertyType<ApShapeMode>("ApShapeMode");
		private static readonly EnumPropertyType<ApPreviewMode> ApPreviewModeType = new EnumPropertyType<ApPreviewMode>("ApPreviewMode");

		public static readonly ProPhotoGradientPropertyDescriptor PropertyActiveBackground = new ProPhotoGradientPropertyDescriptor("ActiveBackground", "Active Background",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ProPhotoGradient.GrayGradient, "The background while the button is pressed or on.");

		public static readonly ProPhotoGradientPropertyDescriptor PropertyInactiveBackground = new ProPhotoGradientPropertyDescriptor("InactiveBackground", "Inactive Background",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ProPhotoGradient.GrayGradient, "The background while the button is released or off.");

		public static readonly ProPhotoColorPropertyDescriptor PropertyBorderColor = new ProPhotoColorPropertyDescriptor("BorderColor", "Border Color",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ProPhotoColors.Black, "The color of the button's border.");

		public static readonly ApFontFamilyStringPropertyDescriptor PropertyFont = new ApFontFamilyStringPropertyDescriptor("Font", "Font",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, "Arial", "The font of the text.");

		public static readonly IntPropertyDescriptor PropertyFontSize = new IntPropertyDescriptor("FontSize", "Font Size",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, 18, "The size of the text.");

		public static readonly EnumPropertyDescriptor<ApShapeMode> PropertyShape = new EnumPropertyDescriptor<ApShapeMode>("Shape", "Shape",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ApShapeModeType, ApShapeMode.RoundRectangle, "The shape of the button.");

		public static readonly EnumPropertyDescriptor<ApPreviewMode> PropertyPreview = new EnumPropertyDescriptor<ApPreviewMode>("Preview", "Preview",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ApPreviewModeType, ApPreviewMode.Inactive, "Which state the editor shows.");

		/// <summary>
		/// The state the button shows: on while a content property compares with a value.
		/// </summary>
		public static readonly StateActionObjectPropertyDescriptor PropertyState = new StateActionObjectPropertyDescriptor("State", "State",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, null, "The content property whose value the button shows as its state.");

		public static readonly ContentClass Class = new ContentClass("ApButtonSettings", "Button Settings", ApControls.ClassGroup,
			ApControl.Class, new ContentObjectPropertyDescriptor[]
			{
				PropertyText.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyActiveText.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyEnable.AddAttributes(new ContentObjectPropertyInspectableAttribute(), new ContentObjectPropertyPublishedAttribute()),
				PropertyActiveBackground.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyInactiveBackground.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyBorderColor.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyFont.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyFontSize.AddAttributes(new ContentObjectPropertyInspectableAttribute(), new ContentObjectPropertyValueRangeAttribute(1, 200)),
				PropertyShape.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyPreview.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyState.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				ApTextSettings.PropertyActiveTextColor.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				ApTextSettings.PropertyInactiveTextColor.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				ApTextSettings.PropertyBold.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				ApTextSettings.PropertyItalic.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				ApTextSettings.PropertyEllipsis.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				ApTextSettings.PropertyLineFormat.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				ApTextSettings.PropertyTextHAlign.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				ApTextSettings.PropertyTextVAlign.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				ApTextSettings.PropertyTextPadding.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				ApTextSettings.PropertyToolTip.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				ApBackgroundImage.PropertyActiveBackgroundImage.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				ApBackgroundImage.PropertyInactiveBackgroundImage.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				ApImageAlignment.PropertyActiveBackgroundImageHAlign.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				ApImageAlignment.PropertyActiveBackgroundImageVAlign.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				ApImageAlignment.PropertyActiveBackgroundImageStyle.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				ApImageAlignment.PropertyInactiveBackgroundImageHAlign.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				ApImageAlignment.PropertyInactiveBackgroundImageVAlign.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				ApImageAlignment.PropertyInactiveBackgroundImageStyle.AddAttributes(new ContentObjectPropertyInspectableAttribute())
			}, null);
	}
}
