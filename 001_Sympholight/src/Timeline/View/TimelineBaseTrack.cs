/*
 * A track control that hosts timeline items on a template canvas, scrolls them horizontally by a
 * time Offset and lets the user pan by dragging with the left button. Replacing the Items
 * collection, or changing it, rebuilds the canvas children through UpdateChildren. That method
 * pushes the current scale to each item and positions it. Panning and ScrollToVisible move Offset
 * through the NewOffset clamp. Offset's change callback shifts the content canvas left by Offset
 * divided by the time units per pixel. Items appear only after the template has been applied.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;

namespace Sympholight.Timeline.View
{
	/// <summary>
	/// PART_Content holds the items and is shifted for scrolling. PART_Client is optional and falls
	/// back to the content canvas.
	/// </summary>
	[TemplatePart(Name = "PART_Client", Type = typeof(Canvas)), TemplatePart(Name = "PART_Content", Type = typeof(Canvas)), ContentProperty("Items")]
	public class TimelineBaseTrack : TimeScaledControl
	{
		public static readonly DependencyProperty HasEndProperty;
		
		public static readonly DependencyProperty ItemsProperty;

		public static readonly DependencyProperty OffsetProperty;

		public static readonly DependencyProperty ShowLengthProperty;

		private static string ContentPart = "PART_Content";

		private static string ClientPart = "PART_Client";

		/// <summary>
		/// Null until OnApplyTemplate, and UpdateChildren does nothing while it is null.
		/// </summary>
		private Canvas content;

		private TimelineBaseTrack.MouseMode mode;

		/// <summary>
		/// Replaced wholesale by UpdateStopPositions.
		/// </summary>
		private readonly List<StopPosition> stop_positions = new List<StopPosition>();

		private long grabOffset;

		/// <summary>
		/// The time under the cursor when panning began. Each move compares the cursor's current
		/// time with it.
		/// </summary>
		private double grabTime;

		/// <summary>
		/// Measured in pixels: multiplying it by TimeUnitsPerPixel gives the visible time span.
		/// </summary>
		private double length;

		/// <summary>
		/// The reference for converting mouse X into time. It is the content canvas when there is
		/// no PART_Client.
		/// </summary>
		protected Canvas Client;
		
		static TimelineBaseTrack()
		{
			// Offset and ShowLength take their registration from TimeLine through AddOwner. Only
			// Offset gets a callback, which re-scrolls the track.
			TimelineBaseTrack.OffsetProperty = TimeLine.OffsetProperty.AddOwner(typeof(TimelineBaseTrack), new FrameworkPropertyMetadata(new PropertyChangedCallback(HandleOffsetChanged)));
			HasEndProperty = DependencyProperty.Register("HasEnd", typeof(bool), typeof(TimelineBaseTrack));
			ShowLengthProperty = TimeLine.ShowLengthProperty.AddOwner(typeof(TimelineBaseTrack));
			ItemsProperty = DependencyProperty.Register("Items", typeof(ObservableCollection<TimelineBaseItem>), typeof(TimelineBaseTrack), new PropertyMetadata(null, new PropertyChangedCallback(HandleItemsChanged)));
		}

		/// <summary>
		/// The length argument becomes VisibleLength in pixels. Items starts as an empty
		/// collection, but any later DataContext change replaces it with a binding.
		/// </summary>
		public TimelineBaseTrack(double length)
		{
			this.Items = new ObservableCollection<TimelineBaseItem>();
			base.DataContextChanged += this.OnDataContextChanged;
			this.VisibleLength = length;
		}

		public bool HasEnd
		{
			get
			{
				return (bool)this.GetValue(HasEndProperty);
			}
			set
			{
				this.SetValue(HasEndProperty, value);
			}
		}
		
		public ObservableCollection<TimelineBaseItem> Items
		{
			get
			{
				return (ObservableCollection<TimelineBaseItem>)this.GetValue(TimelineBaseTrack.ItemsProperty);
			}
			// The Items callback moves the change handler to the new collection so only the
			// current one triggers relayout.
			set
			{
				this.SetValue(TimelineBaseTrack.ItemsProperty, value);
			}
		}

		public long Offset
		{
			get
			{
				return (long)this.GetValue(TimelineBaseTrack.OffsetProperty);
			}
			set
			{
				this.SetValue(TimelineBaseTrack.OffsetProperty, value);
			}
		}

		public long ShowLength
		{
			get
			{
				return (long)this.GetValue(TimelineBaseTrack.ShowLengthProperty);
			}
			set
			{
				this.SetValue(TimelineBaseTrack.ShowLengthProperty, value);
			}
		}

		public double VisibleLength
		{
			get
			{
				return this.length;
			}
			set
			{
				this.length = value;
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			this.content = (Canvas)this.GetTemplateChild(TimelineBaseTrack.ContentPart);
			// Template children are read here, so items added earlier only reach the canvas when
			// UpdateChildren runs just below.
			this.Client = ((Canvas)this.GetTemplateChild(TimelineBaseTrack.ClientPart) ?? this.content);
			this.UpdateOffset();
			this.UpdateChildren();
		}

		/// <summary>
		/// Detaches the item from a Canvas parent so it can be added elsewhere. It returns false
		/// only when the logical parent is some other element, and UpdateChildren then skips the
		/// item. An item with no parent returns true.
		/// </summary>
		public static bool RemoveFromParent(TimelineBaseItem item)
		{
			DependencyObject parent = LogicalTreeHelper.GetParent(item);
			if (parent != null)
			{
				if (parent is Canvas)
				{
					((Canvas)parent).Children.Remove(item);
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		public virtual void AddItem(TimelineBaseItem item)
		{
			this.Items.Add(item);
		}

		public virtual void RemoveItem(TimelineBaseItem item)
		{
			this.Items.Remove(item);
		}

		protected void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			this.UpdateChildren();
		}

		protected virtual void UpdateOffset()
		{
			double num = base.TimeUnitsPerPixel;
			if (this.Client != null && num > 0.0)
			{
				// Offset 500 at 10 units per pixel places the content canvas at -50 pixels.
				double x = (double)(-(double)this.Offset) / num;
				Canvas.SetLeft(this.content, x);
			}
		}

		protected long TimeForMousePosition(MouseEventArgs e)
		{
			// Cursor X is taken relative to Client, converted to time and added to Offset. X 30 at
			// 10 units per pixel with Offset 500 gives 800.
			return this.Offset + (long)Math.Round(e.GetPosition(this.Client).X * base.TimeUnitsPerPixel);
		}

		protected long TimeForMousePosition(DragEventArgs e)
		{
			return this.Offset + (long)Math.Round(e.GetPosition(this.Client).X * base.TimeUnitsPerPixel);
		}

		internal void ScrollToVisible(long offset, long length)
		{
			// Moves the view only when the range [offset, offset + length] is not fully visible:
			// to its start when it lies before the view, else so that its end is the view's end.
			long visible = (long)Math.Round(this.VisibleLength * base.TimeUnitsPerPixel);
			// With Offset 1000 and a visible span of 500, a range starting at 1400 with length 200
			// ends at 1600. Offset therefore becomes 1100, before clamping.
			if (offset < this.Offset)
			{
				this.Offset = this.NewOffset(offset);
			}
			else if (offset + length > this.Offset + visible)
			{
				this.Offset = this.NewOffset(offset + length - visible);
			}
		}

		/// <summary>
		/// Negative offsets become 0. With HasEnd set, the view may run past ShowLength by at most
		/// 61 pixels' worth of time. At 10 units per pixel, a 50-pixel view (500 units) and
		/// ShowLength 2000, the margin is 610, so a request of 3000 becomes 2000 - 500 + 610 =
		/// 2110.
		/// </summary>
		protected long NewOffset(long nof)
		{
			if (nof < 0L)
			{
				return 0L;
			}
			if (!this.HasEnd)
			{
				return nof;
			}
			long num = (long)Math.Round(61.0 * base.TimeUnitsPerPixel);
			long num2 = (long)Math.Round(this.VisibleLength * base.TimeUnitsPerPixel);
			if (nof + num2 > this.ShowLength + num)
			{
				nof = this.ShowLength - num2 + num;
				if (nof < 0L)
				{
					return 0L;
				}
			}
			return nof;
		}

		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			// After the base arrange, every item is stretched to the client canvas's height.
			Size result = base.ArrangeOverride(arrangeBounds);
			if (this.Client != null && this.Items != null)
			{
				double actualHeight = this.Client.ActualHeight;
				foreach (TimelineBaseItem timelineBaseItem in this.Items)
				{
					timelineBaseItem.Height = actualHeight;
				}
			}
			return result;
		}

		protected override void OnScaleChanged()
		{
			// The same Offset maps to a different pixel shift at the new scale, so items get the
			// scale first and the canvas is then re-shifted.
			base.OnScaleChanged();
			foreach (TimelineBaseItem timelineBaseItem in this.Items)
			{
				timelineBaseItem.TimeUnitsPerPixel = base.TimeUnitsPerPixel;
			}
			this.UpdateOffset();
		}

		protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseDown(e);

			// Panning starts only from idle, with the left button, and only if capture succeeds.
			// As a preview handler, it starts even when a child item gets the press.
			if (this.mode == TimelineBaseTrack.MouseMode.None && e.ChangedButton == MouseButton.Left && this.CaptureMouse())
			{
				this.mode = TimelineBaseTrack.MouseMode.Pan;
				this.grabTime = (double)this.TimeForMousePosition(e);
				this.grabOffset = (long)Offset;
			}
		}

		protected override void OnPreviewMouseMove(MouseEventArgs e)
		{
			base.OnPreviewMouseMove(e);
			if (this.mode == TimelineBaseTrack.MouseMode.Pan)
			{
				// The cursor time includes the current Offset, so shifting by the difference keeps
				// the grabbed time under the cursor. If the grab is at X 30, 10 units per pixel
				// and Offset 500, grabTime is 800. Moving to X 40 gives a difference of 100, so
				// Offset becomes 400, and 800 is again under the cursor.
				long num = (long)Math.Round((double)this.TimeForMousePosition(e) - this.grabTime);
				this.Offset = this.NewOffset(this.Offset - num);
				e.Handled = true;
			}
		}

		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			if (this.mode == TimelineBaseTrack.MouseMode.Pan && e.ChangedButton == MouseButton.Left)
			{
				this.mode = TimelineBaseTrack.MouseMode.None;
				this.ReleaseMouseCapture();
			}
			base.OnMouseUp(e);
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			TimelineBaseTrack.MouseMode mouseMode = this.mode;
			// Leaving the control cancels these modes and releases capture, while DragItem and
			// DragAndDrop keep running. The cursor override is cleared in every case.
			switch (mouseMode)
			{
				case TimelineBaseTrack.MouseMode.Pan:
				case TimelineBaseTrack.MouseMode.ResizeL:
				case TimelineBaseTrack.MouseMode.ResizeR:
				case TimelineBaseTrack.MouseMode.ResizeConnected:
				case TimelineBaseTrack.MouseMode.ResizeAndCutL:
					this.mode = TimelineBaseTrack.MouseMode.None;
					this.ReleaseMouseCapture();
					break;
			}
			Mouse.OverrideCursor = null;
		}

		/// <summary>
		/// Empty here; subclasses can override it.
		/// </summary>
		internal virtual void HandleKeyRemoved(long pos, long old_offset)
		{
		}

		/// <summary>
		/// Copies the entries into the track's own list, so later edits to the caller's list have
		/// no effect, then rebuilds the children.
		/// </summary>
		internal void UpdateStopPositions(IList<StopPosition> positions)
		{
			this.stop_positions.Clear();
			foreach (StopPosition item in positions)
			{
				this.stop_positions.Add(item);
			}
			this.UpdateChildren();
		}

		/// <summary>
		/// Each DataContext change binds Items one-way to the new context's Items, which replaces
		/// the collection created in the constructor.
		/// </summary>
		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			Binding binding = new Binding("Items");
			binding.Mode = BindingMode.OneWay;
			base.SetBinding(ItemsProperty, binding);
		}

		private static void HandleOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((TimelineBaseTrack)d).UpdateOffset();
		}

		/// <summary>
		/// Unhooks the old collection and hooks the new one. Removing before adding keeps a single
		/// subscription when the same collection is set again.
		/// </summary>
		private static void HandleItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TimelineBaseTrack track = (TimelineBaseTrack)d;
			ObservableCollection<TimelineBaseItem> oldItems = e.OldValue as ObservableCollection<TimelineBaseItem>;
			if (oldItems != null)
			{
				oldItems.CollectionChanged -= track.HandleCollectionChanged;
			}
			ObservableCollection<TimelineBaseItem> newItems = e.NewValue as ObservableCollection<TimelineBaseItem>;
			if (newItems != null)
			{
				newItems.CollectionChanged -= track.HandleCollectionChanged;
				newItems.CollectionChanged += track.HandleCollectionChanged;
				track.UpdateChildren();
			}
		}

		/// <summary>
		/// Rebuilds the canvas from scratch. It clears it, then detaches each item from any other
		/// canvas, adds it, applies the current scale and positions it. Items whose parent is not a
		/// Canvas are left out. It does nothing before the template is applied.
		/// </summary>
		private void UpdateChildren()
		{
			if (this.content != null && this.Items != null)
			{
				double num = base.TimeUnitsPerPixel;
				this.content.Children.Clear();
				foreach (TimelineBaseItem timelineBaseItem in this.Items)
				{
					if (TimelineBaseTrack.RemoveFromParent(timelineBaseItem))
					{
						this.content.Children.Add(timelineBaseItem);
						timelineBaseItem.TimeUnitsPerPixel = num;
						timelineBaseItem.setPosition();
					}
				}
			}
		}

		/// <summary>
		/// Only None and Pan are set in this class.
		/// </summary>
		protected enum MouseMode
		{
			None,
			Pan,
			DragItem,
			ResizeL,
			ResizeR,
			ResizeConnected,
			DragAndDrop,
			ResizeAndCutL
		}
	}
}
