using Torverex.Content.Model;

namespace Torverex.Content.ActionPad.Controls.Data
{
	/// <summary>
	/// The color action a color picker is mapped to: the content object (effect layer, sequence,
	/// color preset or scene) whose color the picker sets.
	/// </summary>
	public class ColorActionObject : ApActionObject
	{
		public ColorActionObject(DesignTimeContentObject spec) : base(spec)
		{
		}
	}
}
