using Torverex.Devices.Arrangement;
using Sympholight.Wave3D.LayoutLayers;

namespace Sympholight.ShowDeviceTree
{
	/// <summary>
	/// Tree node for one image of a layout; its caption is the image's Text.
	/// </summary>
	public sealed class ImageShowElement : ShowElement
	{
		private readonly ILayoutLayerElement layoutLayer;
		private readonly bool showLock;

		public ImageShowElement(LayoutImage image, ILayoutLayerElement layer, bool isDeveloper)
		{
			Image = image;
			layoutLayer = layer;
			showLock = isDeveloper;
			image.TextChanged += OnImageTextChanged;
		}

		public LayoutImage Image { get; private set; }

		public ILayoutLayerElement LayoutLayer => layoutLayer;

		public bool ShowLock => showLock;

		public override string Name
		{
			get => Image != null ? Image.Text : string.Empty;
			set
			{
				Image.Text = value;
				OnPropertyChanged(nameof(Name));
			}
		}

		public override bool IsEditable => true;

		public override void Cleanup()
		{
			if (Image != null)
			{
				Image.TextChanged -= OnImageTextChanged;
			}
			Image = null;
			base.Cleanup();
		}

		private void OnImageTextChanged(object sender, System.EventArgs e)
		{
			OnPropertyChanged(nameof(Name));
			Parent?.RefreshSort(true);
		}
	}
}
