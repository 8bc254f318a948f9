using System.Windows;
using A;
using WPFC = System.Windows.Controls;

namespace Sympholight.Timeline.View
{
	/// <summary>
	/// Control with all information at hand to use in a <see cref="TimeLine"/> canvas.
	/// </summary>
	public abstract class TimeScaledControl : WPFC.Control
	{
		/// <summary>
		/// Registered under the TimeUnitsPerPixel name; AffectsArrange re-lays out the control
		/// whenever the scale changes.
		/// </summary>
		internal static readonly DependencyProperty ScaleProperty;

		/// <summary>
		/// Identifies the StartManipulation routed event
		/// </summary>
		public static readonly RoutedEvent StartManipulationEvent;

		/// <summary>
		/// Identifies the EndManipulation routed event
		/// </summary>
		public static readonly RoutedEvent EndManipulationEvent;

		/// <summary>
		/// Identifies the RollBackManipulation routed event
		/// </summary>
		public static readonly RoutedEvent RollBackManipulationEvent;

		static TimeScaledControl()
		{
			StartManipulationEvent = EventManager.RegisterRoutedEvent(Constants.StartManipulation, RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (TimeScaledControl));
			EndManipulationEvent = EventManager.RegisterRoutedEvent(Constants.EndManipulation, RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (TimeScaledControl));
			RollBackManipulationEvent = EventManager.RegisterRoutedEvent(Constants.RollBackManipulation, RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (TimeScaledControl));

			ScaleProperty = DependencyProperty.Register(Constants.TimeUnitsPerPixel, typeof (double), typeof (TimeScaledControl), new FrameworkPropertyMetadata(Constants.DefaultPixelSize, FrameworkPropertyMetadataOptions.AffectsArrange, HandleScaleChanged));
		}

		readonly long mousePrecision = Constants.MousePrecision;
		/// <summary>
		/// Static, so the flag is shared by every time-scaled control: while one manipulation is
		/// open, another control cannot start its own, and any control can end or roll it back.
		/// </summary>
		private static bool _manipulating;

		/// <summary>
		/// Default constructor
		/// </summary>
		protected TimeScaledControl()
		{
		}

		#region Properties

		/// <summary>
		/// Time units per pixel
		/// </summary>
		public double TimeUnitsPerPixel
		{
			get { return (double) GetValue(ScaleProperty); }
			set { SetValue(ScaleProperty, value); }
		}

		internal long MousePrecision { get { return mousePrecision; } }

		#endregion

		/// <summary>
		/// Gets called when <see cref="ScaleProperty"/> is changed.
		/// </summary>
		protected virtual void OnScaleChanged()
		{
		}

		#region Event raising
		/// <summary>
		/// Called to raise a change in the item.
		/// </summary>
		protected void RaiseStartManipulation()
		{
			// A second start while a manipulation is open is ignored, so handlers see exactly one
			// start per end or rollback.
			if (!_manipulating)
			{
				_manipulating = true;
				RaiseEvent(new RoutedEventArgs(StartManipulationEvent, this));
			}
		}

		/// <summary>
		/// Called to raise the edit of an item.
		/// </summary>
		protected void RaiseEndManipulation()
		{
			if (_manipulating)
			{
				// The event is raised before the flag is cleared, so a handler calling start again
				// during it is ignored.
				RaiseEvent(new RoutedEventArgs(EndManipulationEvent, this));
				_manipulating = false;
			}
		}

		/// <summary>
		/// Called to turn back to previous change.
		/// </summary>
		protected void RaiseRollBack()
		{
			if (_manipulating)
			{
				// Rollback closes the manipulation just as end does; after either, a later end or
				// rollback does nothing until a new start.
				RaiseEvent(new RoutedEventArgs(RollBackManipulationEvent, this));
				_manipulating = false;
			}
		}

		#endregion

		#region Event handling
		/// <summary>
		/// Handle scale change
		/// </summary>
		private static void HandleScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((TimeScaledControl) d).OnScaleChanged();
		}
		#endregion

	}
}
