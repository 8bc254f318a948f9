/*
 * A layer nested inside a timeline item, whose length is the parent item's length and whose time
 * origin is the sum of the Start values up its parent layers. It owns at most one
 * TimelineTrackItem, which it creates or takes over, binds one-way to the parent item's Start and
 * Length, and removes from its track on PopLayers. CollectTimelinePositions turns the inherited
 * line positions into positions relative to this layer.
 */
namespace Sympholight.Timeline.View
{
	using Torverex.Content.Model;
	using Sympholight.Timeline.ViewModel;
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;

	public class ItemLayer : TimelineLayer
	{
		private TimelineTrackItem trackItem;
		private int index;
		private readonly TimelineBaseItem parentItem;
		private readonly TimelineLayer parentLayer;
		public ItemLayer(ILayerContent content, double height, TimelineBaseItem parentItem, TimelineLayer parentLayer, int index) : base(content, height)
		{
			this.parentItem = parentItem;
			this.parentLayer = parentLayer;
			this.Index = index;
		}

		public TimelineBaseItem ParentItem
		{
			get
			{
				return this.parentItem;
			}
		}

		public TimelineLayer ParentLayer
		{
			get
			{
				return this.parentLayer;
			}
		}

		public override long Length
		{
			get
			{
				return parentItem.Length;
			}
		}

		internal virtual TimelineTrackItem CreateTrackItem()
		{
			// Number takes the layer index, and the binding keeps the track item in line with the
			// parent item.
			TimelineTrackItem item = new TimelineTrackItem(this) { Number = this.Index };
			this.BindTrackItem(item);
			this.trackItem = item;
			return item;
		}

		public override void PopLayers()
		{
			base.PopLayers();
			// Clears the track item's layers, takes this layer off its track, detaches it from its
			// parent and forgets it; a later CreateTrackItem can build a new one.
			if (this.trackItem != null)
			{
				this.trackItem.ClearLayers();
				TimelineTrackItem item = this.trackItem;
				if (item.Track != null)
				{
					item.Track.RemoveLayer(this);
				}
				TimelineBaseTrack.RemoveFromParent(this.trackItem);
				this.trackItem = null;
			}
		}

		public override void Delete()
		{
			base.Delete();
			(this.ParentItem as TimelineEffectItem)?.RemoveLayer(this);
		}

		public void BringToFront(int zIndex)
		{
			if (this.trackItem != null)
			{
				Panel.SetZIndex(this.trackItem, zIndex);
			}
		}

		internal override System.Collections.Generic.List<long> CollectTimelinePositions()
		{
			List<long> linesPosition = base.CollectTimelinePositions();
			long relativeStartFromParentLayers = this.GetPositionOffset();
			long relativeEndFromParentLayers = relativeStartFromParentLayers + this.Length;
			List<long> list = new List<long>();
			// Keeps only positions strictly inside this layer, made relative to it. With offset
			// 1000, length 500 and inputs 900, 1200 and 1500, the result is [200].
			foreach (long item in linesPosition)
			{
				if (relativeStartFromParentLayers < item && item < relativeEndFromParentLayers)
				{
					list.Add(item - relativeStartFromParentLayers);
				}
			}
			return list;
		}

		internal override long GetPositionOffset()
		{
			if (this.ParentLayer != null)
			{
				// Recursive: the offsets of every enclosing layer's item Start values add up.
				return this.ParentLayer.GetPositionOffset() + this.ParentItem.Start;
			}
			return this.ParentItem.Start;
		}

		internal void BindTrackItem(TimelineTrackItem item)
		{
			Binding binding = new Binding("Start");
			binding.Source = this.ParentItem;
			binding.Mode = BindingMode.OneWay;
			item.SetBinding(TimelineBaseItem.StartProperty, binding);
			Binding binding2 = new Binding("Length");
			binding2.Source = this.ParentItem;
			binding2.Mode = BindingMode.OneWay;
			item.SetBinding(TimeScaledSection.LengthProperty, binding2);
		}

		internal int Index
		{
			get
			{
				return this.index;
			}
			set
			{
				// Change notification fires only on a real change.
				if (value != this.index)
				{
					this.index = value;
					base.OnPropertyChanged("Index");
				}
			}
		}

		/// <summary>
		/// Takes a track item made by a derived layer (an animation layer's chart) as this layer's
		/// track item, bound to the parent item's start and length.
		/// </summary>
		internal void AddElement(TimelineTrackItem item)
		{
			this.BindTrackItem(item);
			this.trackItem = item;
		}

		internal void SetTrackItem(TimelineTrackItem item)
		{
			this.trackItem = item;
		}

		/// <summary>
		/// Does nothing when no track item exists or the track item is not yet on a Track.
		/// </summary>
		internal void UpdateTrack(long start, long end)
		{
			this.trackItem?.Track?.InsertTimeAt(start, end);
		}
	}
}
