using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// An image from the media library shown on a tab.
	/// </summary>
	public static class ApImage
	{
		public static readonly MediaImagePropertyDescriptor PropertyPath = new MediaImagePropertyDescriptor("Path", "Image",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, null, "The media library image shown.");

		public static readonly ContentClass Class = new ContentClass("ApImage", "Image", ApControls.ClassGroup, ApControl.Class,
			new ContentObjectPropertyDescriptor[] { PropertyPath.AddAttributes(new ContentObjectPropertyInspectableAttribute()) }, null);

		public static readonly ContentObjectType Type = new ContentObjectType(Class.DisplayName, Class.Identifier, Class);
	}
}
