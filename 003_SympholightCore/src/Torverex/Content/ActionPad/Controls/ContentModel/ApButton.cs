using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// A push button: pressed while held, and it can take the pad to another tab.
	/// </summary>
	public static class ApButton
	{
		public static readonly BoolPropertyDescriptor PropertyIsPressed = new BoolPropertyDescriptor("IsPressed", "Is Pressed",
			ContentObjectPropertyAccess.ReadingLocalWriting, false, "Whether the button is held down.");

		public static readonly StringPropertyDescriptor PropertyGoToPage = new StringPropertyDescriptor("GoToPage", "Go to Page",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, "", "The tab the pad shows when the button is pressed.");

		public static readonly StringPropertyDescriptor PropertyGoToSpecialPage = new StringPropertyDescriptor("GoToSpecialPage", "Go to Special Page",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, "", "The special page (first, previous, next, last) the pad shows when the button is pressed.");

		public static readonly ContentClass Class = new ContentClass("ApButton", "Button", ApControls.ClassGroup, ApButtonSettings.Class,
			new ContentObjectPropertyDescriptor[]
			{
				PropertyIsPressed.AddAttributes(new ContentObjectPropertyPublishedAttribute()),
				PropertyGoToPage.AddAttributes(new ContentObjectPropertyInspectableAttribute()),
				PropertyGoToSpecialPage.AddAttributes(new ContentObjectPropertyInspectableAttribute())
			}, null);

		public static readonly ContentObjectType Type = new ContentObjectType(Class.DisplayName, Class.Identifier, Class);
	}
}
