using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;
using Torverex.Scripting.Compatibility;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// A fader: its value moves between a minimum and a maximum in steps; its look is the
	/// track, the thumb and their colors and images.
	/// </summary>
	public static class ApSlider
	{
		public static readonly DoublePropertyDescriptor PropertyFaderValue = new DoublePropertyDescriptor("FaderValue", "Value",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0d, "The value the fader stands at.");

		public static readonly DoublePropertyDescriptor PropertyMinValue = new DoublePropertyDescriptor("MinValue", "Minimum",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0d, "The value at the fader's start.");

		public static readonly DoublePropertyDescriptor PropertyMaxValue = new DoublePropertyDescriptor("MaxValue", "Maximum",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, 100d, "The value at the fader's end.");

		public static readonly DoublePropertyDescriptor PropertyStepValue = new DoublePropertyDescriptor("StepValue", "Step",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, 1d, "The step the value moves by.");

		private static readonly EnumPropertyType<ApSliderOrientationMode> ApSliderOrientationModeType = new EnumPropertyType<ApSliderOrientationMode>("ApSliderOrientationMode");
		private static readonly EnumPropertyType<ApSliderShapeMode> ApSliderShapeModeType = new EnumPropertyType<ApSliderShapeMode>("ApSliderShapeMode");

		public static readonly EnumPropertyDescriptor<ApSliderOrientationMode> PropertyOrientation = new EnumPropertyDescriptor<ApSliderOrientationMode>("Orientation", "Orientation",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ApSliderOrientationModeType, ApSliderOrientationMode.Auto, "Whether the fader runs across or up; Auto follows its size.");

		public static readonly EnumPropertyDescriptor<ApSliderShapeMode> PropertyShape = new EnumPropertyDescriptor<ApSliderShapeMode>("Shape", "Shape",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ApSliderShapeModeType, ApSliderShapeMode.Pill, "The shape of the track and thumb.");

		public static readonly MediaImagePropertyDescriptor PropertyBackground = new MediaImagePropertyDescriptor("Background", "Background Image",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, null, "The image behind the fader.");

		public static readonly MediaImagePropertyDescriptor PropertyThumbImage = new MediaImagePropertyDescriptor("ThumbImage", "Thumb Image",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, null, "The image of the thumb.");

		public static readonly ProPhotoColorPropertyDescriptor PropertyThumbColor = new ProPhotoColorPropertyDescriptor("ThumbColor", "Thumb Color",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ProPhotoColors.White, "The color of the thumb.");

		public static readonly BoolPropertyDescriptor PropertyTrackbarVisible = new BoolPropertyDescriptor("TrackbarVisible", "Show Track",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, true, "Whether the track is drawn.");

		public static readonly ProPhotoGradientPropertyDescriptor PropertyTrackbarBackground = new ProPhotoGradientPropertyDescriptor("TrackbarBackground", "Track Background",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ProPhotoGradient.GrayGradient, "The track beyond the value.");

		public static readonly ProPhotoGradientPropertyDescriptor PropertyTrackbarHighlight = new ProPhotoGradientPropertyDescriptor("TrackbarHighlight", "Track Highlight",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, ProPhotoGradient.GrayGradient, "The track up to the value.");

		public static readonly IntPropertyDescriptor PropertyTrackWidth = new IntPropertyDescriptor("TrackWidth", "Track Width",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, 10, "The width of the track in pixels.");

		public static readonly ContentClass Class = new ContentClass("ApSlider", "Slider", ApControls.ClassGroup, ApControl.Class,
			new ContentObjectPropertyDescriptor[]
			{
				PropertyFaderValue.AddAttributes(new ContentObjectPropertyInspectableAttribute(), new ContentObjectPropertyPublishedAttribute()),
				PropertyMinValue.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyMaxValue.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyStepValue.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyOrientation.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyShape.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyBackground.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyThumbImage.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyThumbColor.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyTrackbarVisible.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyTrackbarBackground.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyTrackbarHighlight.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyTrackWidth.AddAttributes(new ContentObjectPropertyInspectableAttribute(), new ContentObjectPropertyValueRangeAttribute(1, 200))
			}, null);

		public static readonly ContentObjectType Type = new ContentObjectType(Class.DisplayName, Class.Identifier, Class);
	}
}
