using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using A;

namespace Sympholight.Timeline.View
{
	/// <summary>
	/// Scrollbar with Offset and Scale
	/// </summary>
	public class TimeScaledScrollBar : ScrollBar
	{
		/// <summary>
		/// Offset<see cref="DependencyProperty"/>
		/// </summary>
		public static readonly DependencyProperty OffsetProperty;
		/// <summary>
		/// Scale<see cref="DependencyProperty"/>
		/// </summary>
		public static readonly DependencyProperty ScaleProperty;
		/// <summary>
		/// ShowLength<see cref="DependencyProperty"/>
		/// </summary>
		public static readonly DependencyProperty ShowLengthProperty;
		private static double ComfortZone;

		/// <summary>
		/// Identifies the ScrollBarVisibilityChanged routed event
		/// </summary>
		public static readonly RoutedEvent ScrollBarVisibilityChangedEvent;

		static TimeScaledScrollBar()
		{
			ScrollBarVisibilityChangedEvent = EventManager.RegisterRoutedEvent(Constants.ScrollBarVisibilityChanged, RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (TimeScaledScrollBar));

			// Shares the owning controls' properties through AddOwner, so one value can be
			// inherited or bound across the timeline, with this class's own change handlers.
			ScaleProperty = TimeScaledControl.ScaleProperty.AddOwner(typeof (TimeScaledScrollBar), new FrameworkPropertyMetadata(HandleValueChanged));
			OffsetProperty = TimeLine.OffsetProperty.AddOwner(typeof (TimeScaledScrollBar), new FrameworkPropertyMetadata(HandleOffsetChanged));
			ShowLengthProperty = TimeLine.ShowLengthProperty.AddOwner(typeof (TimeScaledScrollBar), new FrameworkPropertyMetadata(HandleValueChanged));
		}

		/// <summary>
		/// Default constructor
		/// </summary>
		public TimeScaledScrollBar()
		{
			IsVisibleChanged += HandleIsVisibleChanged;
		}

		#region Properties
		/// <summary>
		/// Gets or sets offset
		/// </summary>
		public long Offset
		{
			get { return (long) GetValue(OffsetProperty); }
			set { SetValue(OffsetProperty, value); }
		}

		/// <summary>
		/// Gets or sets scale
		/// </summary>
		public double TimeUnitsPerPixel
		{
			get { return (double) GetValue(ScaleProperty); }
			set { SetValue(ScaleProperty, value); }
		}

		/// <summary>
		/// the length in time units the view is shown
		/// </summary>
		public long ShowLength
		{
			get { return (long) GetValue(ShowLengthProperty); }
			set { SetValue(ShowLengthProperty, value); }
		}

		#endregion

		#region Event handling
		/// <summary>
		/// Handles a change of the scale or the shown length
		/// </summary>
		protected static void HandleValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TimeScaledScrollBar scrollBar = (TimeScaledScrollBar) d;
			scrollBar.RecalcMaximum();
			scrollBar.RecalcViewportSize();
		}
		/// <summary>
		/// Indicates the scrollbar needs rendering
		/// </summary>
		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);
			//count on the fact that onrendersizechanged will be called prior to onrender.
			RecalcMaximum();
			RecalcViewportSize();
		}
		/// <summary>
		/// Indicates the value of the scroll bar being changed.
		/// </summary>
		/// <param name="oldValue"></param>
		/// <param name="newValue"></param>
		protected override void OnValueChanged(double oldValue, double newValue)
		{
			// Assigning Value here re-enters this override only if the value differs, and it
			// already equals newValue, so there is no loop.
			Value = newValue;
			RecalcMaximum();
			RecalcViewportSize();
		}

		/// <summary>
		/// Remembers the change in size and indicates rerendering is neccesary
		/// </summary>
		/// <param name="sizeInfo"></param>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			// Only the viewport is recomputed here; the maximum also depends on ActualWidth and is
			// recomputed in OnRender.
			base.OnRenderSizeChanged(sizeInfo);
			RecalcViewportSize();
		}

		internal void Refresh()
		{
			RecalcMaximum();
			RecalcViewportSize();
		}

		#endregion

		private static void HandleOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TimeScaledScrollBar scrollBar = (TimeScaledScrollBar) d;
			// A long offset becomes the double scroll value; the maximum is recomputed after, and
			// RecalcMaximum raises it to the offset when needed.
			scrollBar.Value = scrollBar.Offset;
			scrollBar.RecalcMaximum();
			scrollBar.RecalcViewportSize();
		}

		private static void HandleIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			TimeScaledScrollBar scrollbar = (TimeScaledScrollBar) sender;
			scrollbar.RaiseEvent(new RoutedEventArgs(ScrollBarVisibilityChangedEvent, scrollbar));
		}

		/// <summary>
		/// Determines the visibility of the Scroll Bar, adjusts its width
		/// and adjusts its paging characteristics.
		/// </summary>
		/// <summary>
		/// Recomputes the scroll range and the viewport for the current size.
		/// </summary>
		internal void RenderScrollBar()
		{
			RecalcMaximum();
			RecalcViewportSize();
		}

		private void RecalcViewportSize()
		{
			//if the extent is too small, no scroll bar is necesary
			if (Math.Abs(Maximum) < Constants.MinimumExtent)
			{
				Visibility = Visibility.Hidden;
				return;
			}

			Visibility = Visibility.Visible;
			// Caclulate the length of the scrollbar if everything is visible.
			double extent = ActualWidth * TimeUnitsPerPixel;
			// A zero width or scale yields no extent; the previous viewport and change values are
			// kept rather than set to zero.
			if (extent <= Constants._0)
				return;
			// Set extent details
			ViewportSize = extent;
			// For example, 800 pixels at 10 time units per pixel gives an extent of 8000, a page
			// of 8000 and a small step of 8000 / StepsInView.
			SmallChange = extent / Constants.StepsInView;
			LargeChange = extent;
		}

		/// <summary>
		/// Calculates the maximum scroller length. When a part of the timeline is
		/// shown, this is related to the length of the entire timeline.
		/// </summary>
		private void RecalcMaximum()
		{
			// The scroll range is the content length plus a margin of ComfortZone pixels in time
			// units, minus the visible span. For example, length 10000, comfort 50 px, width 800
			// px and scale 10 gives 10000 + 500 - 8000 = 2500.
			double max = ShowLength + Constants.ComfortZone * TimeUnitsPerPixel -
			             ActualWidth * TimeUnitsPerPixel;
			// A view wider than the content gives no range, but the maximum is never below the
			// current offset, so the value is not clamped back.
			if (max < Constants._0)
				max = Constants._0;
			if (Offset > max)
				max = Offset;
			Maximum = max;
		}
	}
}
