using Torverex.Content.Model;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// A button's two background images from the media library: pressed or on, released or off.
	/// </summary>
	public static class ApBackgroundImage
	{
		public static readonly MediaImagePropertyDescriptor PropertyActiveBackgroundImage = new MediaImagePropertyDescriptor("ActiveBackgroundImage", "Active Background Image",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, null, "The image behind the button while it is pressed or on.");

		public static readonly MediaImagePropertyDescriptor PropertyInactiveBackgroundImage = new MediaImagePropertyDescriptor("InactiveBackgroundImage", "Inactive Background Image",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, null, "The image behind the button while it is released or off.");
	}
}
