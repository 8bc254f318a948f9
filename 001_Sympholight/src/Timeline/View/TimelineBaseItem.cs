/*
 * Base for items placed on a timeline canvas by their start time. It converts Start and the time
 * scale into a pixel left edge. It raises the bubbling ItemPostionChanged event when the item's
 * start or pixel width changes. A scale change resizes and repositions the item while a flag keeps
 * that event silent. The comparison operators order items by Start alone.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Sympholight.Timeline.View
{
	public abstract class TimelineBaseItem : TimeScaledSection
	{
		public static readonly DependencyProperty StartProperty;

		public static readonly RoutedEvent ItemPostionChangedEvent;

		private TimelineLayer parentlayer;

		private long offset;

		private long sourcelength;

		/// <summary>
		/// True only while OnScaleChanged runs, so a zoom raises no ItemPostionChanged.
		/// </summary>
		private bool updating_scale;
		
		
		static TimelineBaseItem()
		{
			ItemPostionChangedEvent = EventManager.RegisterRoutedEvent("ItemPostionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TimelineBaseItem));
			StartProperty = DependencyProperty.Register("Start", typeof(long), typeof(TimelineBaseItem), new PropertyMetadata(new PropertyChangedCallback(TimelineBaseItem.HandleStartChanged)));
		}

		protected TimelineBaseItem()
		{
		}

		public long Start
		{
			get
			{
				return (long)this.GetValue(TimelineBaseItem.StartProperty);
			}
			set
			{
				this.SetValue(TimelineBaseItem.StartProperty, value);
			}
		}

		public long End
		{
			get
			{
				return this.Start + this.Length;
			}
		}

		public TimelineLayer ParentLayer
		{
			get
			{
				return this.parentlayer;
			}
			set
			{
				this.parentlayer = value;
			}
		}

		public long Offset
		{
			get
			{
				return this.offset;
			}
			set
			{
				this.offset = value;
			}
		}

		public long SourceLength
		{
			get
			{
				return this.sourcelength;
			}

		    set
			{
				this.sourcelength = value;
			}
		}

		/// <summary>
		/// These operators compare Start only and dereference both operands, so a null operand
		/// throws NullReferenceException.
		/// </summary>
		public static bool operator <(TimelineBaseItem x, TimelineBaseItem y)
		{
			return x.Start < y.Start;
		}

		public static bool operator >(TimelineBaseItem x, TimelineBaseItem y)
		{
			return x.Start > y.Start;
		}

		public static bool operator <=(TimelineBaseItem x, TimelineBaseItem y)
		{
			return x.Start <= y.Start;
		}

		public static bool operator >=(TimelineBaseItem x, TimelineBaseItem y)
		{
			return x.Start >= y.Start;
		}

		/// <summary>
		/// Keeps the width from before the base recomputes it. The event is raised only if the
		/// width moved by more than 0.001 pixel, so length updates that leave the width unchanged
		/// stay silent.
		/// </summary>
		protected override void OnLengthChanged()
		{
			double width = base.Width;
			base.OnLengthChanged();
			if (!this.updating_scale && Math.Abs(width - base.Width) > 0.001)
			{
				base.RaiseEvent(new RoutedEventArgs(ItemPostionChangedEvent, this));
			}
		}

		protected virtual void UpdateStart()
		{
			if (!this.updating_scale)
			{
				base.RaiseEvent(new RoutedEventArgs(ItemPostionChangedEvent, this));
			}
		}

		/// <summary>
		/// The flag must be set before the base call and OnLengthChanged so both stay silent.
		/// setPosition then places the item using the new scale.
		/// </summary>
		protected override void OnScaleChanged()
		{
			this.updating_scale = true;
			base.OnScaleChanged();
			this.OnLengthChanged();
			this.setPosition();
			this.updating_scale = false;
		}

		internal virtual void setPosition()
		{
			double num = base.TimeUnitsPerPixel;
			if (num > 0.0)
			{
				// Snaps to a whole pixel plus one half: Start 1000 at 10 units per pixel gives
				// 100.5. A scale of zero or less leaves the position untouched.
				double x = Math.Floor((double)this.Start / num) + 0.5;
				Canvas.SetLeft(this, x);
				Canvas.SetTop(this, 0.0);
			}
		}

		/// <summary>
		/// True when the item's start or end lies strictly inside (A, B), or the item covers [A, B]
		/// entirely. For an item 100..150, A=120 and B=200 match through the end, A=100 and B=150
		/// match through the third test, and A=150 and B=200 only touch, so they give false.
		/// </summary>
		internal bool CheckIntersect(long A, long B)
		{
			long start = this.Start;
			if (A < start && start < B)
			{
				return true;
			}
			long num = start + this.Length;
			if (A < num && num < B)
			{
				return true;
			}
			if (start <= A && B <= num)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns an empty list here; overrides can supply other positions.
		/// </summary>
		internal virtual List<long> GetStopPositionsForVerticalLine(long end)
		{
			return new List<long>();
		}

		/// <summary>
		/// Routes every Start change to the virtual UpdateStart.
		/// </summary>
		private static void HandleStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((TimelineBaseItem)d).UpdateStart();
		}
	}
}
