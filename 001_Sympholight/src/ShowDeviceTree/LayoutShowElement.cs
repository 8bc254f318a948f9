/*
 * Wraps a Layout as a tree node whose Name reads and writes the layout's name, and whose icon is
 * chosen from application resources by the layout's Dimensions. The constructor subscribes to
 * NameChanged, and Cleanup removes that subscription and drops the layout, after which Name reads
 * as empty. A rename raises a property change and asks the parent to re-sort.
 */
using A;
using Torverex.Devices.Arrangement;

namespace Sympholight.ShowDeviceTree
{
	public sealed class LayoutShowElement : ShowElement
	{
		private object layoutTypeIcon;
		private readonly Wave3D.LayoutLayers.ILayoutLayer layoutLayer;
		private readonly bool showLock;
		private Layout layout;
		public LayoutShowElement(Layout layout, Wave3D.LayoutLayers.ILayoutLayer layoutLayer, bool isDeveloper)
		{
			this.layoutLayer = layoutLayer;
			Layout = layout;
			showLock = isDeveloper;
			layout.NameChanged += OnLayoutNameChanged;
			// Dimensions is tested against two values, and a match loads the matching resource;
			// any other value leaves LayoutTypeIcon null.
			if (layout.Dimensions == OF.IQ(51830))
			{
				LayoutTypeIcon = System.Windows.Application.Current.FindResource(MF.IQ(35476));
				return;
			}
			if (layout.Dimensions == OF.IQ(51834))
			{
				LayoutTypeIcon = System.Windows.Application.Current.FindResource(MF.IQ(35481));
			}
		}

		public Wave3D.LayoutLayers.ILayoutLayer LayoutLayer => layoutLayer;

		public bool ShowLock => showLock;

		public Layout Layout
		{
			get
			{
				return layout;
			}
			private set
			{
				layout = value;
			}
		}

		public override string Name
		{
			get
			{
				if (Layout != null)
				{
					return Layout.Name;
				}
				return string.Empty;
			}
			set
			{
				// Requires a live layout: after Cleanup, Layout is null.
				Layout.Name = value;
				OnPropertyChanged(MF.IQ(34518));
			}
		}

		public object LayoutTypeIcon
		{
			get
			{
				return layoutTypeIcon;
			}
			private set
			{
				layoutTypeIcon = value;
				OnPropertyChanged(MF.IQ(103056));
			}
		}

		public override bool IsEditable => OF.IQ(51822) != 0;

		public override void Cleanup()
		{
			var currentLayout = Layout;
			if (currentLayout != null)
			{
				currentLayout.NameChanged -= OnLayoutNameChanged;
			}
			Layout = null;
			base.Cleanup();
		}

		private void OnLayoutNameChanged(object sender, Torverex.Base.Utils.ValueChangedEventArgs<string> e)
		{
			OnPropertyChanged(MF.IQ(34518));
			// Re-sorting keeps siblings ordered after a rename; this assumes the node has already
			// been attached to a parent.
			Parent.RefreshSort(OF.IQ(51826) != 0);
		}
	}
}
