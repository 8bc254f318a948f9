/*
 * Tree node for a DMX bus root that hands its name, layer and a fixed true flag to its
 * layer-backed base.
 */
namespace Sympholight.ShowDeviceTree
{
	using Sympholight.Wave3D.LayoutLayers;

	public class DmxBusRootShowElement : GenericLayerShowElement
	{
		public DmxBusRootShowElement(string name, ILayoutLayer layer, bool showVisible = true)
			: base(name, layer, showVisible, true)
		{
		}
	}
}
