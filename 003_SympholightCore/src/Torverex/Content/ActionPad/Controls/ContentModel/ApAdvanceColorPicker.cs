using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// A color picker mapped to a color action: the content object whose color it sets.
	/// </summary>
	public static class ApAdvanceColorPicker
	{
		public static readonly ColorActionObjectPropertyDescriptor PropertyMaptoRgb = new ColorActionObjectPropertyDescriptor("MappingTo", "Mapping To",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, null, "The content object the picked color goes to.");

		public static readonly ContentClass Class = new ContentClass("ApAdvanceColorPicker", "Advanced Color Picker", "Base of the color pickers mapped to a color action.",
			ApBasicColorPicker.Class, new ContentObjectPropertyDescriptor[]
			{
				PropertyMaptoRgb.AddAttributes(new ContentObjectPropertyInspectableAttribute())
			}, null);
	}
}
