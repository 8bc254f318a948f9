/*
 * Wraps an ItemLayer in a tree item whose template supplies a TimelineTrack; once the template is
 * applied, the track's shown length follows this item's Length and the track receives the layer.
 * It reports how many sub layers its effect items need, hands out TimelineSubLayer objects and
 * records them so ClearLayers can pop them again.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using A;
using Sympholight.Timeline.ViewModel;

namespace Sympholight.Timeline.View
{
	[TemplatePart(Type = typeof (TimelineTrack), Name = "PART_TimeTrack")]
	public class TimelineTrackItem : TimelineBaseItem, ITimelineLayeredItem
	{
		readonly ItemLayer layer;
		private readonly List<TimelineSubLayer> usedLayers = new List<TimelineSubLayer>();
		int number;

		static TimelineTrackItem()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof (TimelineTrackItem),
			                                         new FrameworkPropertyMetadata(typeof (TimelineTrackItem)));
		}

		public TimelineTrackItem(ItemLayer l)
		{
			layer = l;
		}

		public ItemLayer Layer
		{
			get { return layer; }
		}

		public int Number
		{
			get { return number; }
			set { number = value; }
		}

		internal TimelineTrack Track { get; private set; }

		#region ITimelineLayeredItem Members

		public virtual int GetRequiredLayers(int level)
		{
			// Without a layer, or below the Compatibility_RemovingSubLayers level, one layer is
			// reported; otherwise it is the largest need among the effect items, each asked one
			// level lower, so items needing 2 and 3 give 3 and a layer without effect items gives
			// 0.
			if (Layer == null || level < Constants.Compatibility_RemovingSubLayers) return Constants._1;
			int reqs = Constants._0;
			foreach (TimelineBaseItem item in Layer.Items)
			{
				TimelineEffectItem ei = item as TimelineEffectItem;
				if (ei != null)
				{
					int req = ei.GetRequiredLayers(level - Constants._1);
					if (req > reqs)
						reqs = req;
				}
			}

			return reqs;
		}

		public virtual ItemLayer GetLayer(int index)
		{
			return AddNewLayer(null, index);
		}

		public ItemLayer AddNewLayer(ILayerContent content, int nr)
		{
			// Each call makes a new sub layer and records it; the content argument is not used.
			TimelineSubLayer usedLayer = new TimelineSubLayer(this, ParentLayer, nr);
			usedLayers.Add(usedLayer);
			return usedLayer;
		}

		public void ClearLayers()
		{
			// Recorded sub layers are popped and forgotten first, then each layered item on the
			// track is cleared in turn and removed from its parent.
			foreach (TimelineSubLayer positionLayer in usedLayers)
				positionLayer.PopLayers();
			usedLayers.Clear();
			if (Track != null)
			{
				foreach (TimelineBaseItem item in Track.Items)
				{
					ITimelineLayeredItem layeredItem = item as ITimelineLayeredItem;
					if (layeredItem != null)
						layeredItem.ClearLayers();
					TimelineBaseTrack.RemoveFromParent(item);
				}
			}
		}

		public double GetTrackHeight()
		{
			if (Layer != null)
				return Layer.TrackHeight;
			return Constants.DefaultTrackHeight;
		}

		#endregion

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Unhooks the previous track so a re-applied template leaves no handler on it.
			if (Track != null)
				Track.DeletedTrack -= DeleteLayer;
			Track = (TimelineTrack) GetTemplateChild(Constants.TimeTrackPart);

			if (Track == null)
				return;

			// The binding keeps the track's ShowLength tied to Length; OnLengthChanged uses
			// SetCurrentValue, which sets the value without removing this binding.
			Binding binding = new Binding {Source = this, Path = new PropertyPath("Length")};
			Track.SetBinding(TimelineBaseTrack.ShowLengthProperty, binding);
			OnLengthChanged();
			Track.DeletedTrack += DeleteLayer;
			Track.AddLayer((TimelineLayer) Layer);
		}

		public void DeleteLayer()
		{
			Layer.Delete();
		}

		protected override void UpdateStart()
		{
			setPosition();
		}

		protected override void OnLengthChanged()
		{
			base.OnLengthChanged();
			if (Track != null)
				Track.SetCurrentValue(TimelineBaseTrack.ShowLengthProperty, Length);
		}

		private static string TimeTrackPart;

		internal virtual void AddPosition(long dragOffset)
		{
			Track.UpdateManipulation(dragOffset);
		}
	}
}
