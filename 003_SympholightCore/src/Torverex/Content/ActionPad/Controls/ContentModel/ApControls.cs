namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// What the ActionPad control classes share: the group their content classes are listed under.
	/// </summary>
	public static class ApControls
	{
		public const string ClassGroup = "ActionPad Controls";
	}
}
