using Torverex.Content.Model;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// The tab's own property category, and the type of the items a tab holds: its controls.
	/// </summary>
	public static class ApTabCategoryProperty
	{
		public const string Identifier = "Tab";

		public static readonly ContentObjectType Type = new ContentObjectType(ApControl.Class.DisplayName, ApControl.Class.Identifier, ApControl.Class);
	}
}
