/*
 * Models one timeline track as a layout node whose children are layout items kept in order of
 * start time. A track wraps either design-time content or a layout group. It takes its Layout from
 * the group and otherwise from its parent's Layout. Placement checks, item searches and the track
 * length all walk the child items.
 */
using System;
using Torverex.Devices.Arrangement;
using Torverex.Content.Model;
using Sympholight.Timeline.Control.TimelineVM;
using System.Collections.Generic;
using System.Linq;

namespace Sympholight.Timeline.Control.Model
{
	public class TimelineLayoutTrack: TimelineLayoutObject
	{
		private LayoutGroup group;
		private double height;
		private bool isMuted;
		private bool isSolo;
		private bool isExpanded;
		private TrackVM trackVm;

		public TimelineLayoutTrack(DesignTimeContentObject designTimeContent, double height, bool mute, bool isExpanded, Guid id, TimeLineEditor editor):
			base(designTimeContent, id, editor)
		{
			// Height starts at the default, and Initialize replaces it only when the requested
			// height differs. This constructor never starts the track soloed.
			this.height = TimeLineEditor.DefaultTrackHeight;
			isSolo = false;
			Initialize(null, null, height, mute, false, isExpanded);
		}

		public TimelineLayoutTrack(LayoutGroup group, double height, bool mute, bool solo, bool isExpanded, Guid id, TimeLineEditor editor):
			base(null, id, editor)
		{
			this.height = TimeLineEditor.DefaultTrackHeight;
			isSolo = false;
			Initialize(group, null, height, mute, solo, isExpanded);
		}
		public LayoutGroup Group => group;
		public double Height
		{
			get => height;
			set => height = value;
		}

		/// <summary>
		/// Falls back to the default height for zero or negative values, so a Height of 0 yields
		/// DefaultTrackHeight.
		/// </summary>
		internal double Height_
			=> Height > 0 ? Height : TimeLineEditor.DefaultTrackHeight;

		internal bool IsMuted
		{
			get => isMuted;
			set => isMuted = value;
		}

		internal bool IsSolo
		{
			get => isSolo;
			set => isSolo = value;
		}

		internal bool IsExpanded
		{
			get => isExpanded;
			set => isExpanded = value;
		}

		internal TrackVM TrackVm
		{
			get => trackVm;
			set => trackVm = value;
		}

		public IEnumerable<TimelineLayoutItem> FindAllMatchingItems(DesignTimeContentObject target)
		{
			var result = new List<TimelineLayoutItem>();
			foreach (var node in this.Children)
			{
				if (node is TimelineLayoutItem layoutItem)
				{
					result.AddRange(layoutItem.FindAllMatchingItems(target));
				}
			}
			return result;
		}

		/// <summary>
		/// A candidate fits when it overlaps none of the track's items, and items that only touch
		/// at an edge still fit.
		/// </summary>
		public bool CanAddItem(TimelineLayoutItem layoutitem)
		{
			foreach (var item in Children.OfType<TimelineLayoutItem>())
			{
				if (DoTimesOverlap(layoutitem, item))
				{
					return false;
				}
			}
			return true;
		}

		public override void AddChild(TimelineLayoutObject child)
		{
			TimelineLayoutItem childItem = (TimelineLayoutItem)child;
			// Appends the item when it starts after the current last one. Otherwise the loop
			// inserts it before the first item that starts later, which keeps the children sorted
			// by Start. For example, with starts 0, 100 and 300, a new start of 200 is inserted at
			// index 2.
			if (Children.Count == 0 || ((TimelineLayoutItem) Children.Last()).Start < childItem.Start)
			{
				base.AddChild(child);
			}
			for (var i = 0; i < Children.Count; ++i)
			{
				if (((TimelineLayoutItem) Children[i]).Start > childItem.Start)
				{
					InsertChild(child, i);
					return;
				}
			}
		}

		protected override Layout GetLayout()
		{
			return Group != null ? Group.Layout : Parent?.Layout;
		}

		internal override TimelineLayoutObject FindInLayout(DesignTimeContentObject designTimeContent)
		{
			// Searches a snapshot of the children and returns the first match found in any item.
			foreach (var child in Children.ToArray())
			{
				var result = child.FindInLayout(designTimeContent);
				if (result != null)
				{
					return result;
				}
			}
			return null;
		}

		internal long Length()
		{
			// A single item anchored at both ends gives -1 instead of a length. Otherwise the
			// result is the sum of the item lengths.
			if(Children.Count == 1)
			{
				var layoutItem = (TimelineLayoutItem) Children[0];
				if(layoutItem.IsAnchoredLeft && layoutItem.IsAnchoredRight)
				{
					return -1;
				}
			}

			long result = 0;
			foreach(TimelineLayoutItem child in Children)
			{
				result += child.Length;
			}
			return result;
		}

		private void Initialize(LayoutGroup group, TrackVM trackVm, double height, bool mute, bool solo, bool isExpanded)
		{
			this.group = group;
			this.trackVm = trackVm;
			isMuted = mute;
			isSolo = solo;
			this.isExpanded = isExpanded;

			if (Math.Abs(height - TimeLineEditor.DefaultTrackHeight) > Double.Epsilon)
			{
				Height = height;
			}
		}

		private static bool DoTimesOverlap(TimelineLayoutItem t1, TimelineLayoutItem t2)
		{
			long t1Start = t1.Start;
			long t1End = t1.Start + t1.Length;
			long t2Start = t2.Start;

			// Three cases count as overlap: t2 starts strictly inside t1, t2 ends strictly inside
			// t1, or t2 covers t1. For example, t1 = 0..10 and t2 = 10..20 match none of them, so
			// adjacent items do not overlap.
			if (t1Start < t2Start && t2Start < t1End)
			{
				return true;
			}

			long t2End = t2Start + t2.Length;

			if (t1Start < t2End && t2End < t1End)
			{
				return true;
			}

			if (t2Start <= t1Start && t1End <= t2End)
			{
				return true;
			}

			return false;
		}
	}
}
