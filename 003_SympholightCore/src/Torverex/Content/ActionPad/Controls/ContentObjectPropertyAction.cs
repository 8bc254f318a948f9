namespace Torverex.Content.ActionPad.Controls
{
	/// <summary>
	/// An action that a control runs on a content object's property; the property editor shows
	/// it by its text (<see cref="object.ToString"/>).
	/// </summary>
	public class ContentObjectPropertyAction
	{
	}
}
