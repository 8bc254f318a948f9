using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;

namespace Torverex.Content.ActionPad.Controls
{
	/// <summary>
	/// Describes a color picker's mapping to a color action (ColorActionObjectProperty.Type).
	/// </summary>
	public sealed class ColorActionObjectPropertyDescriptor : ContentObjectPropertyDescriptor<ColorActionObject, ColorActionObject>
	{
		public ColorActionObjectPropertyDescriptor(string identifier, string displayName, ContentObjectPropertyAccess access,
			ColorActionObject initialValue = null, string description = null, string category = null)
			: base(identifier, displayName, access, ColorActionObjectProperty.Type, initialValue, description, category)
		{
		}
	}
}
