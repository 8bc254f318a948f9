using Torverex.Content.Model;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
	/// <summary>
	/// A color picker drawn as a color wheel.
	/// </summary>
	public static class ApColorPickerWheel
	{
		public static readonly ContentClass Class = new ContentClass("ApColorPickerWheel", "ColorPickerWheel", ApControls.ClassGroup, ApAdvanceColorPickerWheel.Class,
			new ContentObjectPropertyDescriptor[0], null);

		public static readonly ContentObjectType Type = new ContentObjectType(Class.DisplayName, Class.Identifier, Class);
	}
}
