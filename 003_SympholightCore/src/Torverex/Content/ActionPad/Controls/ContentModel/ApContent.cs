using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;
using Torverex.Scripting.Compatibility;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// One ActionPad: the tabs it holds, the page shown, whether it is the active pad, and the HTML
	/// a browser shows for it. WebTouch serves the first active pad, or the one picked by index.
	/// </summary>
	public static class ApContent
	{
		/// <summary>
		/// The pad's settings are the ApBasic settings property; the class inherits it from there.
		/// </summary>
		public static readonly StringPropertyDescriptor PropertySettings = ApBasic.PropertySettings;

		/// <summary>
		/// The tabs of the pad, in their order on the page; a new pad has none (an empty list, not
		/// null, which the page script builder walks).
		/// </summary>
		public static readonly ObjectRefCollectionPropertyDescriptor PropertyItems = new ObjectRefCollectionPropertyDescriptor("Items", "Items",
			ContentObjectPropertyAccess.DesignTimeRead | ContentObjectPropertyAccess.DesignTimeWrite | ContentObjectPropertyAccess.RuntimeRead,
			new ContentObjectType(ApBasic.Class.DisplayName, ApBasic.Class.Identifier, ApBasic.Class), new CollectionPropertyValue<DesignTimeContentObject>(),
			"The tabs of the ActionPad.");

		public static readonly BoolPropertyDescriptor PropertyActive = new BoolPropertyDescriptor("Active", "Active",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, "Whether this ActionPad is the one browsers are shown.");

		public static readonly StringPropertyDescriptor PropertyHtml = new StringPropertyDescriptor("Html", "Html",
			ContentObjectPropertyAccess.ReadingLocalWriting, "", "The HTML of the ActionPad page.");

		public static readonly StringPropertyDescriptor PropertyPageId = new StringPropertyDescriptor("PageId", "Page Id",
			ContentObjectPropertyAccess.ReadingLocalWriting, "", "The id of the tab shown.");

		public static readonly IntPropertyDescriptor PropertyPageNumber = new IntPropertyDescriptor("PageNumber", "Page Number",
			ContentObjectPropertyAccess.ReadingLocalWriting, 0, "The position of the tab shown.");

		public static readonly BoolPropertyDescriptor PropertyShowTab = new BoolPropertyDescriptor("ShowTab", "Show Tabs",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, true, "Whether the page shows the tab bar.");

		private static readonly EnumPropertyType<ApArrangementMode> ApArrangementModeType = new EnumPropertyType<ApArrangementMode>("ApArrangementMode");

		public static readonly ProPhotoGradientPropertyDescriptor PropertyBackground = new ProPhotoGradientPropertyDescriptor("Background", "Background",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ProPhotoGradient.GrayGradient, "The background of the page.");

		public static readonly MediaImagePropertyDescriptor PropertyBackgroundImage = new MediaImagePropertyDescriptor("BackgroundImage", "Background Image",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, null, "The image behind the page.");

		public static readonly EnumPropertyDescriptor<ApHorizontalAlignmentMode> PropertyBackgroundImageHAlign = new EnumPropertyDescriptor<ApHorizontalAlignmentMode>("BackgroundImageHAlign", "Image Alignment (H)",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, Conversions.ApHorizontalAlignemntModeConversion, ApHorizontalAlignmentMode.Center, "The horizontal alignment of the background image.");

		public static readonly EnumPropertyDescriptor<ApVerticalAlignmentMode> PropertyBackgroundImageVAlign = new EnumPropertyDescriptor<ApVerticalAlignmentMode>("BackgroundImageVAlign", "Image Alignment (V)",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, Conversions.ApVerticalAlignmentModeConversion, ApVerticalAlignmentMode.Center, "The vertical alignment of the background image.");

		public static readonly EnumPropertyDescriptor<ApArrangementMode> PropertyBackgroundImageStyle = new EnumPropertyDescriptor<ApArrangementMode>("BackgroundImageStyle", "Image Style",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ApArrangementModeType, default(ApArrangementMode), "How the background image fills the page.");

		public static readonly ContentClass Class = new ContentClass("ApContent", "ActionPad", "An ActionPad: tabs with controls shown in a browser.",
			ApBasic.Class, new ContentObjectPropertyDescriptor[]
			{
				PropertyItems,
				PropertyActive.AddAttributes(new ContentObjectPropertyInspectableAttribute(), new ContentObjectPropertyPublishedAttribute()),
				PropertyHtml,
				PropertyPageId,
				PropertyPageNumber,
				PropertyShowTab.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyBackground.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyBackgroundImage.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyBackgroundImageHAlign.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyBackgroundImageVAlign.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyBackgroundImageStyle.AddAttributes(new ContentObjectPropertyInspectableAttribute())
			}, null);

		public static readonly ContentObjectType Type = new ContentObjectType(Class.DisplayName, Class.Identifier, Class);
	}
}
