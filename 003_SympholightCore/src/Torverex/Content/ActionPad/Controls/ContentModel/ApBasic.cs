using System;
using Torverex.Content.Model;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// The base of every ActionPad object (the pad's content, its tabs and its controls): the id a
	/// browser addresses it by, its parent's id, its settings text and a free tag. A settings
	/// request names the class, the object and the property, e.g. "Tab;{id};LastUpdated".
	/// </summary>
	public static class ApBasic
	{
		public static readonly StringPropertyDescriptor PropertyId = new StringPropertyDescriptor("Id", "Id",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, "", "The id the ActionPad page addresses the object by.");

		public static readonly StringPropertyDescriptor PropertyParentId = new StringPropertyDescriptor("ParentId", "Parent Id",
			ContentObjectPropertyAccess.DesignTimeRead | ContentObjectPropertyAccess.DesignTimeWrite | ContentObjectPropertyAccess.RuntimeRead, "",
			"The id of the tab or page the object sits on.");

		public static readonly StringPropertyDescriptor PropertySettings = new StringPropertyDescriptor("Settings", "Settings",
			ContentObjectPropertyAccess.DesignTimeRead | ContentObjectPropertyAccess.DesignTimeWrite | ContentObjectPropertyAccess.RuntimeRead | ContentObjectPropertyAccess.RuntimeWrite, "",
			"The settings of the object as the ActionPad page reads them.");

		public static readonly StringPropertyDescriptor PropertyTag = new StringPropertyDescriptor("Tag", "Tag",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, "", "A free text kept with the object.");

		public static readonly DateTimePropertyDescriptor PropertyLastUpdated = new DateTimePropertyDescriptor("LastUpdated", "Last Updated",
			ContentObjectPropertyAccess.RuntimeRead | ContentObjectPropertyAccess.RuntimeWrite, DateTime.MinValue,
			"When the object's settings last changed.");

		public static readonly ContentClass Class = new ContentClass("ApBasic", "ActionPad Object", "Base of all ActionPad objects.",
			BaseContentClass.Class, new ContentObjectPropertyDescriptor[] { PropertyId, PropertyParentId, PropertySettings, PropertyTag, PropertyLastUpdated }, null);
	}
}
