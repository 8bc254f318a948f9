using Torverex.Devices.Arrangement;
using Sympholight.Wave3D.LayoutLayers;

namespace Sympholight.ShowDeviceTree
{
	/// <summary>
	/// Tree node for one label of a layout; its caption is the label's Text.
	/// </summary>
	public sealed class LabelShowElement : ShowElement
	{
		private readonly ILayoutLayerElement layoutLayer;
		private readonly bool showLock;

		public LabelShowElement(LayoutLabel label, ILayoutLayerElement layer, bool isDeveloper)
		{
			Label = label;
			layoutLayer = layer;
			showLock = isDeveloper;
			label.TextChanged += OnLabelTextChanged;
		}

		public LayoutLabel Label { get; private set; }

		public ILayoutLayerElement LayoutLayer => layoutLayer;

		public bool ShowLock => showLock;

		public override string Name
		{
			get => Label != null ? Label.Text : string.Empty;
			set
			{
				Label.Text = value;
				OnPropertyChanged(nameof(Name));
			}
		}

		public override bool IsEditable => true;

		public override void Cleanup()
		{
			if (Label != null)
			{
				Label.TextChanged -= OnLabelTextChanged;
			}
			Label = null;
			base.Cleanup();
		}

		private void OnLabelTextChanged(object sender, System.EventArgs e)
		{
			OnPropertyChanged(nameof(Name));
			Parent?.RefreshSort(true);
		}
	}
}
