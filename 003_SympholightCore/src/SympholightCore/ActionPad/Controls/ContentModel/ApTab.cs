/*
 * Declares the designable properties of an action pad tab and registers them as a content class
 * built on two base classes. The descriptors are ordinary static field initializers, and C# runs
 * those before the static constructor body. The constructor can therefore gather every descriptor
 * into one array, create Class on ApBasic.Class and ApGridSettings.Class, and then wrap it in
 * Type. The background descriptors take ApTabCategoryProperty.Identifier as an extra argument, and
 * the child list is typed by ApTabCategoryProperty.Type.
 */
using System;
using Torverex.Base;
using Torverex.Base.Data.Arrangement;
using Torverex.Scripting.Compatibility;
using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	public static class ApTab
	{
		/// <summary>
		/// This field has no initializer and is assigned only in the static constructor, which a
		/// static readonly field allows. It therefore stays null until that constructor has run.
		/// </summary>
		public static readonly ContentClass Class;

		public static readonly ContentObjectType Type;
		
		/// <summary>
		/// Tab text defaults to the empty string, and the page icon after it defaults to null.
		/// </summary>
		public static readonly StringPropertyDescriptor PropertyText = new StringPropertyDescriptor("Text", "Text", ContentObjectPropertyAccess.InspectableForReadingAndWriting,
	        "", Resources.ApTab_PropertyText_Description);
        public static readonly MediaImagePropertyDescriptor PropertyPageIcon = new MediaImagePropertyDescriptor("PageIcon", "Page Icon", ContentObjectPropertyAccess.InspectableForReadingAndWriting,
            null, Resources.ApTab_PropertyPageIcon_Description);
        /// <summary>
        /// The six colour descriptors, covering text and page background in active, hover and
        /// inactive states, all default to black.
        /// </summary>
        public static readonly ProPhotoColorPropertyDescriptor PropertyTextColor = new ProPhotoColorPropertyDescriptor("TextColor", "Text Color",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ProPhotoColors.Black, Resources.ApTab_PropertyTextColor_Description);
        public static readonly ProPhotoColorPropertyDescriptor PropertyTextColorHover = new ProPhotoColorPropertyDescriptor("TextColorHover", "Text Color Hover",
            ContentObjectPropertyAccess.InspectableForReadingAndWriting, ProPhotoColors.Black, Resources.ApTab_PropertyTextColor_Description);
        public static readonly ProPhotoColorPropertyDescriptor PropertyTextColorInactive = new ProPhotoColorPropertyDescriptor("TextColorInactive", "Text Color Inactive",
            ContentObjectPropertyAccess.InspectableForReadingAndWriting, ProPhotoColors.Black, Resources.ApTab_PropertyTextColor_Description);
        public static readonly ProPhotoColorPropertyDescriptor PropertyPageBackgroundColorActive = new ProPhotoColorPropertyDescriptor("PageBackgroundColorActive", "Page Background Color Active",
            ContentObjectPropertyAccess.InspectableForReadingAndWriting, ProPhotoColors.Black, Resources.ApTab_PropertyTextColor_Description);
        public static readonly ProPhotoColorPropertyDescriptor PropertyPageBackgroundColorHover = new ProPhotoColorPropertyDescriptor("PageBackgroundColorHover", "Page Background Color Hover",
            ContentObjectPropertyAccess.InspectableForReadingAndWriting, ProPhotoColors.Black, Resources.ApTab_PropertyTextColor_Description);
        public static readonly ProPhotoColorPropertyDescriptor PropertyPageBackgroundColorInactive = new ProPhotoColorPropertyDescriptor("PageBackgroundColorInactive", "Page Background Color Inactive",
            ContentObjectPropertyAccess.InspectableForReadingAndWriting, ProPhotoColors.Black, Resources.ApTab_PropertyTextColor_Description);
        
        /// <summary>
        /// The work area mode defaults to WorkArea640X480. The custom size after it defaults to 640
        /// by 480, the same numbers as that mode's name.
        /// </summary>
        public static readonly EnumPropertyDescriptor<ApWorkAreaMode> PropertyWorkArea = new EnumPropertyDescriptor<ApWorkAreaMode>("WorkArea", "Work Area",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, Conversions.ApWorkAreaModeConversion, ApWorkAreaMode.WorkArea640X480, Resources.ApTab_PropertyWorkArea_Description);
	    public static readonly Size2DPropertyDescriptor PropertyWorkAreaCustom = new Size2DPropertyDescriptor("WorkAreaCustom", "Custom Work Area",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, new Size2D(640, 480),
			Resources.ApTab_PropertyWorkAreaCustom_Description);
		/// <summary>
		/// This descriptor and the four background-image descriptors after it pass
		/// ApTabCategoryProperty.Identifier as a final argument, which the other descriptors here
		/// omit.
		/// </summary>
		public static readonly ProPhotoGradientPropertyDescriptor PropertyBackground = 
			new ProPhotoGradientPropertyDescriptor("Background", "Background", ContentObjectPropertyAccess.InspectableForReadingAndWriting,
				ProPhotoGradient.GrayGradient, Resources.ApTab_PropertyBackground_Description, ApTabCategoryProperty.Identifier);

		public static readonly MediaImagePropertyDescriptor PropertyBackgroundImage =
			new MediaImagePropertyDescriptor("BackgroundImage", "Background Image", ContentObjectPropertyAccess.InspectableForReadingAndWriting,
				null, Resources.ApTab_PropertyBackgroundImage_Description, ApTabCategoryProperty.Identifier);
		/// <summary>
		/// Background image alignment defaults to Center on both axes, and the image style defaults
		/// to Fit. All three of these enum descriptors take shared converters from Conversions.
		/// </summary>
		public static readonly EnumPropertyDescriptor<ApHorizontalAlignmentMode> PropertyBackgroundImageHAlign =
			new EnumPropertyDescriptor<ApHorizontalAlignmentMode>("BackgroundImageHAlign", "Image Alignment (H)",
				ContentObjectPropertyAccess.InspectableForReadingAndWriting, Conversions.ApHorizontalAlignemntModeConversion, ApHorizontalAlignmentMode.Center,
				Resources.ApTab_PropertyBackgroundImageHAlign_Description,
			ApTabCategoryProperty.Identifier);
		public static readonly EnumPropertyDescriptor<ApVerticalAlignmentMode> PropertyBackgroundImageVAlign =
			new EnumPropertyDescriptor<ApVerticalAlignmentMode>("BackgroundImageVAlign", "Image Alignment (V)",
				ContentObjectPropertyAccess.InspectableForReadingAndWriting, Conversions.ApVerticalAlignmentModeConversion, ApVerticalAlignmentMode.Center,
				Resources.ApTab_PropertyBackgroundImageVAlign_Description,
			ApTabCategoryProperty.Identifier);
		public static readonly EnumPropertyDescriptor<ApTabAlignmentMode> PropertyBackgroundImageStyle =
			new EnumPropertyDescriptor<ApTabAlignmentMode>("BackgroundImageStyle", "Image Style",
				ContentObjectPropertyAccess.InspectableForReadingAndWriting, Conversions.ApTabAlignmentModeConversion,
				ApTabAlignmentMode.Fit, Resources.ApTab_PropertyBackgroundImageStyle_Description,
				ApTabCategoryProperty.Identifier);

		/// <summary>
		/// A collection of object references whose item type is ApTabCategoryProperty.Type. Its
		/// default is an empty CollectionPropertyValue created once during type initialization, and
		/// its description is the empty string.
		/// </summary>
		public static readonly ObjectRefCollectionPropertyDescriptor PropertyChildItems =
			new ObjectRefCollectionPropertyDescriptor("ChildItems", "ChildItems", ContentObjectPropertyAccess.InspectableForReadingAndWriting,
				ApTabCategoryProperty.Type, new CollectionPropertyValue<DesignTimeContentObject>(),
				"");

		/// <summary>
		/// A single object reference of ApRootProperty.Type, with both its default value and its
		/// description passed as null.
		/// </summary>
		public static readonly ObjectRefPropertyDescriptor PropertyApRoot = new ObjectRefPropertyDescriptor("ApRoot", "Action Pad Root",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ApRootProperty.Type,
			null, null);

		/// <summary>
		/// Runs after every field initializer above, so none of the descriptors read here are null.
		/// Class must be assigned before Type, because Type reads Class.DisplayName and
		/// Class.Identifier.
		/// </summary>
		static ApTab()
		{
			// PropertyApRoot and PropertyChildItems go in without AddAttributes, so unlike every
			// other entry they get no inspectable attribute. The remaining entries are marked
			// inspectable as the array is filled.
			ContentObjectPropertyDescriptor[] properties = new[]
				{
				    PropertyApRoot,
				    PropertyChildItems,
                    PropertyText.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
                    PropertyPageIcon.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
                    PropertyTextColor.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
                    PropertyTextColorHover.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
                    PropertyTextColorInactive.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
                    PropertyPageBackgroundColorActive.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
                    PropertyPageBackgroundColorHover.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
                    PropertyPageBackgroundColorInactive.AddAttributes(new ContentObjectPropertyInspectableAttribute()),

                    PropertyWorkArea.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				    PropertyWorkAreaCustom.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
                    PropertyBackground.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
					PropertyBackgroundImage.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
					PropertyBackgroundImageHAlign.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
					PropertyBackgroundImageVAlign.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
					PropertyBackgroundImageStyle.AddAttributes(new ContentObjectPropertyInspectableAttribute())

				};
			// Passes CodeEditorTabList and Tab first, then the ApTabList description resource,
			// then both ApBasic.Class and ApGridSettings.Class ahead of the property array, and a
			// final null.
			Class = new ContentClass("CodeEditorTabList", "Tab", Resources.ApTabList_Class_Description,
				ApBasic.Class, ApGridSettings.Class, properties, null);

			Type = new ContentObjectType(Class.DisplayName, Class.Identifier, Class);
		}
	}
}
