using Sympholight.Wave3D.LayoutLayers;

namespace Sympholight.ShowDeviceTree
{
	/// <summary>
	/// Tree node tied to one layer of a layout (images, labels, groups, DMX buses); the layer's
	/// visibility and lock switches are shown when the node asks for them.
	/// </summary>
	public class GenericLayerShowElement : ShowElement
	{
		private string name;

		public GenericLayerShowElement(string name, ILayoutLayer layer, bool showVisible, bool showLock)
		{
			this.name = name;
			LayoutLayer = layer;
			ShowVisible = showVisible;
			ShowLock = showLock;
		}

		/// <summary>
		/// The layer this node stands for.
		/// </summary>
		public ILayoutLayer LayoutLayer { get; }

		/// <summary>
		/// Whether the node shows the layer's visibility switch.
		/// </summary>
		public bool ShowVisible { get; }

		/// <summary>
		/// Whether the node shows the layer's lock switch.
		/// </summary>
		public bool ShowLock { get; }

		public override string Name
		{
			get => name;
			set
			{
				name = value;
				OnPropertyChanged(nameof(Name));
			}
		}

		/// <summary>
		/// A layer node has a fixed caption.
		/// </summary>
		public override bool IsEditable => false;
	}
}
