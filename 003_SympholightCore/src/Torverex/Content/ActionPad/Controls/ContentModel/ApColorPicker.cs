using Torverex.Content.Model;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// A color picker with color fields; the colors it offers are in its settings.
	/// </summary>
	public static class ApColorPicker
	{
		public static readonly ContentClass Class = new ContentClass("ApColorPicker", "ColorPicker", ApControls.ClassGroup, ApAdvanceColorPicker.Class,
			new ContentObjectPropertyDescriptor[0], null);

		public static readonly ContentObjectType Type = new ContentObjectType(Class.DisplayName, Class.Identifier, Class);
	}
}
