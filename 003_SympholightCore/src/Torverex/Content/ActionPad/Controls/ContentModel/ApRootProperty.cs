using Torverex.Content.Model;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// What a tab's root reference points at: the ActionPad content the tab belongs to.
	/// </summary>
	public static class ApRootProperty
	{
		public static readonly ContentClass Type = ApContent.Class;
	}
}
