using System;
using System.Windows;
using A;

namespace Sympholight.Timeline.View
{
	/// <summary>
	/// Abstract part of the control with length
	/// </summary>
	public abstract class TimeScaledSection : TimeScaledControl
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		protected TimeScaledSection()
		{
		}

		/// <summary>
		/// Length <see cref="DependencyProperty"/>
		/// </summary>
		public static DependencyProperty LengthProperty =
			DependencyProperty.Register(Constants.Length, typeof (long), typeof (TimeScaledSection), new FrameworkPropertyMetadata((long) Constants._0, HandleLengthChanged));

		#region Event handling
		private static void HandleLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((TimeScaledSection) d).OnLengthChanged();
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the length in time units
		/// </summary>
		public long Length
		{
			get { return (long) GetValue(LengthProperty); }
			set { SetValue(LengthProperty, value); }
		}
		#endregion

		/// <summary>
		/// Gets called when length has been changed
		/// </summary>
		protected virtual void OnLengthChanged()
		{
			double scale = TimeUnitsPerPixel;
            // Width is set only for a positive scale and a non-negative length; otherwise the
            // previous width is kept. For example, length 5000 at scale 10 gives 500 pixels.
            if (scale > Constants._0 && Length >= Constants._0)
                Width = Math.Max(Length/scale, Constants._0);
		}
	}
}
