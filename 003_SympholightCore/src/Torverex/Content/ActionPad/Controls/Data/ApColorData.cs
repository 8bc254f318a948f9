using Torverex.Content.Model;

namespace Torverex.Content.ActionPad.Controls.Data
{
	/// <summary>
	/// The names a color picker uses on the object it is mapped to.
	/// </summary>
	public static class ApColorData
	{
		/// <summary>
		/// The identifier of the mapped object's color property.
		/// </summary>
		public const string Color = ContentClass.PropertyActionColorIdentifier;
	}
}
