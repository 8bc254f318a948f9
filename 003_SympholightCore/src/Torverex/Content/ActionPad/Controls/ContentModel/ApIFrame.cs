using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// A frame on a tab that shows another web page.
	/// </summary>
	public static class ApIFrame
	{
		public static readonly StringPropertyDescriptor PropertyUrl = new StringPropertyDescriptor("Url", "Url",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, "", "The address of the page shown in the frame.");

		public static readonly ContentClass Class = new ContentClass("ApIFrame", "IFrame", ApControls.ClassGroup, ApControl.Class,
			new ContentObjectPropertyDescriptor[] { PropertyUrl.AddAttributes(new ContentObjectPropertyInspectableAttribute(), new ContentObjectPropertyPublishedAttribute()) }, null);

		public static readonly ContentObjectType Type = new ContentObjectType(Class.DisplayName, Class.Identifier, Class);
	}
}
