/*
 * A layer tree node that also holds a Layout, passing its name, layer and the show-visible and
 * show-lock flags on to the base element.
 */
using Torverex.Devices.Arrangement;
using Sympholight.Wave3D.LayoutLayers;

namespace Sympholight.ShowDeviceTree
{
	/// <summary>
	/// Elemento del árbol con un grupo
	/// </summary>
	public class GroupsShowElement : GenericLayerShowElement
	{
		#region Fields

		/// <summary>
		/// Assigned once by the constructor and read-only afterwards.
		/// </summary>
		public readonly Layout Layout;

		#endregion

		#region Wire

		public GroupsShowElement(string name, ILayoutLayer layer, Layout layout, bool showVisible = true, bool showLock = true)
			: base(name, layer, showVisible, showLock)
		{
			Layout = layout;
		}

		#endregion

	}
}
