/*
 * Declares the designable properties of a label control and registers them as a content class.
 * Each descriptor carries a stored name, a display name, inspectable read/write access, a default
 * value and a resource description. The Class field collects the descriptors, with attributes
 * attached, into a ContentClass based on ApControl.Class. Type then wraps that class with its
 * display name and identifier. C# runs these static initializers in textual order, so the
 * descriptors must stay above Class, and Class above Type.
 */
using System;
using Torverex.Base;
using Torverex.Base.Data.Arrangement;
using Torverex.Scripting.Compatibility;
using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	public static class ApLabel
	{
		/// <summary>
		/// These three enum property types are handed to the alignment and line-format descriptors
		/// below. They sit first because static fields initialize top to bottom, and a descriptor
		/// built before them would receive null.
		/// </summary>
		private static readonly EnumPropertyType<ApHorizontalAlignmentMode> ApHorizontalAlignmentModeType = new EnumPropertyType<ApHorizontalAlignmentMode>("ApHorizontalAlignmentMode");
		private static readonly EnumPropertyType<ApVerticalAlignmentMode> ApVerticalAlignmentModeType = new EnumPropertyType<ApVerticalAlignmentMode>("ApVerticalAlignmentMode");
		private static readonly EnumPropertyType<ApLineFormatMode> ApLineFormatModeType = new EnumPropertyType<ApLineFormatMode>("ApLineFormatMode");

		/// <summary>
		/// Label text defaults to null, not the empty string that ApTab.PropertyText uses, so code
		/// reading an unset label must allow for null.
		/// </summary>
		public static readonly StringPropertyDescriptor PropertyText =
			new StringPropertyDescriptor("Text", "Text", ContentObjectPropertyAccess.InspectableForReadingAndWriting,
			                             null, Resources.ApLabel_PropertyText_Description);
		public static readonly ProPhotoColorPropertyDescriptor PropertyTextColor = 
			new ProPhotoColorPropertyDescriptor("TextColor", "Text Color", ContentObjectPropertyAccess.InspectableForReadingAndWriting,
												ProPhotoColors.Black, Resources.ApLabel_PropertyTextColor_Description);
		/// <summary>
		/// The default font family is Arial. It uses its own ApFontFamilyStringPropertyDescriptor
		/// rather than the plain string descriptor used for Text.
		/// </summary>
		public static readonly ApFontFamilyStringPropertyDescriptor PropertyFont =
			new ApFontFamilyStringPropertyDescriptor("Font", "Font", ContentObjectPropertyAccess.InspectableForReadingAndWriting,
													 "Arial", Resources.ApLabel_PropertyFont_Description);
		/// <summary>
		/// The default of 18 lies inside the 1 to 200 range attached to this property in Class. A
		/// new default outside that range would contradict the attribute.
		/// </summary>
		public static readonly IntPropertyDescriptor PropertyFontSize = new IntPropertyDescriptor("FontSize", "Font Size", ContentObjectPropertyAccess.InspectableForReadingAndWriting,
		                                                                                          18,
		                                                                                          Resources.ApLabel_PropertyFontSize_Description);
		public static readonly BoolPropertyDescriptor PropertyBold = new BoolPropertyDescriptor("Bold", "Bold", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false,
		                                                                                        Resources.ApLabel_PropertyBold_Description);
		public static readonly BoolPropertyDescriptor PropertyItalic = new BoolPropertyDescriptor("Italic", "Italic", ContentObjectPropertyAccess.InspectableForReadingAndWriting,
		                                                                                          false, Resources.ApLabel_PropertyItalic_Description);

		public static readonly ProPhotoGradientPropertyDescriptor PropertyBackground = 
			new ProPhotoGradientPropertyDescriptor("Background", "Background", ContentObjectPropertyAccess.InspectableForReadingAndWriting,
				ProPhotoGradient.GrayGradient, Resources.ApLabel_PropertyBackground_Description);
		/// <summary>
		/// Shape takes a shared converter from Conversions, whereas the three descriptors after it
		/// take the local EnumPropertyType instances declared at the top of the class.
		/// </summary>
		public static readonly EnumPropertyDescriptor<ApShapeMode> PropertyShape =
			new EnumPropertyDescriptor<ApShapeMode>("Shape", "Shape", ContentObjectPropertyAccess.InspectableForReadingAndWriting,
			                                        Conversions.ApShapeModeConversion, ApShapeMode.Box,
			                                        Resources.ApLabel_PropertyShape_Description);
		
		/// <summary>
		/// This descriptor is stored under TextAlignH, with the enum's type name as its second
		/// argument. Both text alignments default to Center.
		/// </summary>
		public static readonly EnumPropertyDescriptor<ApHorizontalAlignmentMode> PropertyTextHAlign = 
			new EnumPropertyDescriptor<ApHorizontalAlignmentMode>("TextAlignH", "ApHorizontalAlignmentMode", 
				ContentObjectPropertyAccess.InspectableForReadingAndWriting, ApHorizontalAlignmentModeType,
				ApHorizontalAlignmentMode.Center, Resources.ApLabel_PropertyTextHAlign_Description);
		public static readonly EnumPropertyDescriptor<ApVerticalAlignmentMode> PropertyTextVAlign = 
			new EnumPropertyDescriptor<ApVerticalAlignmentMode>("TextAlignV", "ApVerticalAlignmentMode", 
				ContentObjectPropertyAccess.InspectableForReadingAndWriting, ApVerticalAlignmentModeType,
				ApVerticalAlignmentMode.Center, Resources.ApLabel_PropertyTextVAlign_Description);
		/// <summary>
		/// Line format defaults to MultiLine, and the Ellipsis flag after it defaults to false.
		/// </summary>
		public static readonly EnumPropertyDescriptor<ApLineFormatMode> PropertyLineFormat = 
			new EnumPropertyDescriptor<ApLineFormatMode>("LineFormat", "ApLineFormatMode", ContentObjectPropertyAccess.InspectableForReadingAndWriting,
				ApLineFormatModeType, ApLineFormatMode.MultiLine, Resources.ApLabel_PropertyLineFormat_Description);
		public static readonly BoolPropertyDescriptor PropertyEllipsis = new BoolPropertyDescriptor("Ellipsis", "Ellipsis", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false,
		                                                                                           Resources.ApLabel_PropertyEllipsis_Description);

		/// <summary>
		/// Padding defaults to Thickness2D.Empty. Border colour defaults to black, the same as the
		/// text colour default.
		/// </summary>
		public static readonly Thickness2DPropertyDescriptor PropertyTextPadding = new Thickness2DPropertyDescriptor("TextPadding", "Text Padding", ContentObjectPropertyAccess.InspectableForReadingAndWriting, Thickness2D.Empty,
			Resources.ApLabel_PropertyTextPadding_Description);
		public static readonly ProPhotoColorPropertyDescriptor PropertyBorderColor = new ProPhotoColorPropertyDescriptor("BorderColor", "Border Color", ContentObjectPropertyAccess.InspectableForReadingAndWriting, ProPhotoColors.Black,
	Resources.ApLabel_PropertyBorderColor_Description);

		/// <summary>
		/// Builds the class from ApControl.Class plus this array. AddAttributes is called on each
		/// descriptor while the array is filled, so every entry gets the inspectable attribute;
		/// Text is also marked multi-line and FontSize gets the 1 to 200 range. Entries are not in
		/// field order: Shape comes before Bold.
		/// </summary>
		public static readonly ContentClass Class = new ContentClass("CodeEditorLabel", "Label", Resources.ApLabel_Class_Description, ApControl.Class, new ContentObjectPropertyDescriptor[]
		{
		    PropertyText.AddAttributes(new ContentObjectPropertyInspectableAttribute(), new ContentObjectPropertyMultiLineAttribute()),
		    PropertyTextColor.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
		    PropertyFont.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
		    PropertyFontSize.AddAttributes(new ContentObjectPropertyInspectableAttribute(), new ContentObjectPropertyValueRangeAttribute(1, 200)),
		    PropertyShape.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
		    PropertyBold.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
		    PropertyItalic.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
		    PropertyTextHAlign.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
		    PropertyTextVAlign.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
		    PropertyLineFormat.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
		    PropertyEllipsis.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
		    PropertyTextPadding.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
		    PropertyBackground.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
            PropertyBorderColor.AddAttributes(new ContentObjectPropertyInspectableAttribute())
		}, null);

		/// <summary>
		/// This line must follow Class. If it came first, Class would still be null when
		/// DisplayName and Identifier are read, and type initialization would throw.
		/// </summary>
		public static readonly ContentObjectType Type = new ContentObjectType(Class.DisplayName, Class.Identifier, Class);

	}
}
