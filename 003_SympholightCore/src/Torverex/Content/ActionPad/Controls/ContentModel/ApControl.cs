using Torverex.Content.Model;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// The base of the controls placed on an ActionPad tab: a control knows the tab it sits on,
	/// and where on it it stands (ApRect).
	/// </summary>
	public static class ApControl
	{
		public static readonly ObjectRefPropertyDescriptor PropertyApParent = new ObjectRefPropertyDescriptor("ApParent", "Parent",
			ContentObjectPropertyAccess.DesignTimeRead | ContentObjectPropertyAccess.DesignTimeWrite | ContentObjectPropertyAccess.RuntimeRead, ApBasic.Class,
			"The tab the control sits on.");

		public static readonly ContentClass Class = new ContentClass("ApControl", "ActionPad Control", "Base of the controls on an ActionPad tab.",
			ApBasic.Class, new ContentObjectPropertyDescriptor[] { PropertyApParent, ApRect.PropertyPosition, ApRect.PropertySize, ApRect.PropertyZIndex, ApRect.PropertyVisible }, null);
	}
}
