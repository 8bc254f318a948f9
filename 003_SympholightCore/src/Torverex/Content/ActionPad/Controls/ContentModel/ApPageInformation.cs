using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// A control that shows which page of the pad is shown.
	/// </summary>
	public static class ApPageInformation
	{
		public static readonly EnumPropertyDescriptor<ApPageInformationMode> PropertyPageNumber = new EnumPropertyDescriptor<ApPageInformationMode>("PageNumber", "Page Number",
			ContentObjectPropertyAccess.InspectableForReadingAndWriting, new EnumPropertyType<ApPageInformationMode>("ApPageInformationMode"), ApPageInformationMode.Current,
			"Which page the control shows.");

		public static readonly ContentClass Class = new ContentClass("ApPageInformation", "PageInformation", ApControls.ClassGroup, ApControl.Class,
			new ContentObjectPropertyDescriptor[] { PropertyPageNumber.AddAttributes(new ContentObjectPropertyInspectableAttribute()) }, null);

		public static readonly ContentObjectType Type = new ContentObjectType(Class.DisplayName, Class.Identifier, Class);
	}
}
