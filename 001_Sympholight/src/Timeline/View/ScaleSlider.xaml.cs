/*
 * Maps a zoom slider onto a table of time-units-per-pixel values. Moving the slider stores its
 * index and restarts ZoomTimer. The tick writes that table entry to TimeUnitsPerPixel, and the
 * change handler moves the slider to the nearest entry while _isUpdatingSlider is set, so that
 * move is not taken as user input. Changes to LongestScaledItemLength or ScaledItemMaxWidth
 * rebuild the table in UpdateMaxZoom and clamp the scale into it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Sympholight.Timeline.View;

public partial class ScaleSlider : UserControl
{
	private readonly DispatcherTimer ZoomTimer;

	/// <summary>
	/// Zoom table indexed by slider position; UpdateMaxZoom rebuilds it in place, so its length
	/// stays fixed after construction.
	/// </summary>
	private readonly double[] ZoomValues;

	private bool _isUpdatingSlider;

	private int _pendingZoomIndex;

	public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(A.MF.IQ(90014), typeof(double), typeof(ScaleSlider), new FrameworkPropertyMetadata(HandleScaleChanged));

	public static readonly DependencyProperty MaxScaleProperty = DependencyProperty.Register(A.MF.IQ(90173), typeof(double), typeof(ScaleSlider));

	public static readonly DependencyProperty LongestScaledItemLengthProperty = DependencyProperty.Register(A.MF.IQ(90190), typeof(long), typeof(ScaleSlider), new FrameworkPropertyMetadata(ItemMaxWidthChanged));

	public static readonly DependencyProperty ScaledItemMaxWidthProperty = DependencyProperty.Register(A.MF.IQ(90237), typeof(double), typeof(ScaleSlider), new FrameworkPropertyMetadata(ScaledMaxWidthChanged));

	public ScaleSlider()
	{
		ZoomTimer = new DispatcherTimer();
		double[] zoomValues = new double[A.OF.IQ(42533)];
		A.OF.IQ(zoomValues, 42537);
		ZoomValues = zoomValues;
		InitializeComponent();
		ZoomTimer.Interval = TimeSpan.FromMilliseconds(A.OF.iqe(42642));
		ZoomTimer.Tick += HanldeZoomTimerTick;
		MaxScale = ZoomValues[A.OF.IQ(42650)];
	}

	public long LongestScaledItemLength
	{
		get
		{
			return (long)GetValue(LongestScaledItemLengthProperty);
		}
		set
		{
			SetValue(LongestScaledItemLengthProperty, value);
		}
	}

	public double MaxScale
	{
		get
		{
			return (double)GetValue(MaxScaleProperty);
		}
		set
		{
			SetValue(MaxScaleProperty, value);
		}
	}

	public double TimeUnitsPerPixel
	{
		get
		{
			return (double)GetValue(ScaleProperty);
		}
		set
		{
			SetValue(ScaleProperty, value);
		}
	}

	public double ScaledItemMaxWidth
	{
		get
		{
			return (double)GetValue(ScaledItemMaxWidthProperty);
		}
		set
		{
			SetValue(ScaledItemMaxWidthProperty, value);
		}
	}

	private static void ItemMaxWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		((ScaleSlider)d).UpdateMaxZoom();
	}

	private static void HandleScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		((ScaleSlider)d).UpdateValue();
	}

	private static void ScaledMaxWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		((ScaleSlider)d).UpdateMaxZoom();
	}

	private void UpdateMaxZoom()
	{
		// An item that is too short leaves the table as it is, and the scale is then neither
		// clamped nor reflected on the slider.
		if (LongestScaledItemLength < A.OF.IQ(42217))
		{
			return;
		}
		ZoomValues[A.OF.IQ(42221)] = A.OF.iqe(42225);
		ZoomValues[A.OF.IQ(42233)] = A.OF.iqe(42237);
		ZoomValues[A.OF.IQ(42245)] = A.OF.iqe(42249);
		ZoomValues[A.OF.IQ(42257)] = A.OF.iqe(42261);
		ZoomValues[A.OF.IQ(42269)] = A.OF.iqe(42273);
		ZoomValues[A.OF.IQ(42281)] = A.OF.iqe(42285);
		ZoomValues[A.OF.IQ(42293)] = A.OF.iqe(42297);
		ZoomValues[A.OF.IQ(42305)] = A.OF.iqe(42309);
		ZoomValues[A.OF.IQ(42317)] = A.OF.iqe(42321);
		ZoomValues[A.OF.IQ(42329)] = A.OF.iqe(42333);
		ZoomValues[A.OF.IQ(42341)] = A.OF.iqe(42345);
		ZoomValues[A.OF.IQ(42353)] = A.OF.iqe(42357);
		ZoomValues[A.OF.IQ(42365)] = A.OF.iqe(42369);
		// LongestScaledItemLength divided by an entry is the item's width in pixels at that zoom,
		// and a rebuild is needed only when that width exceeds ScaledItemMaxWidth.
		if ((double)LongestScaledItemLength / ZoomValues[A.OF.IQ(42377)] > ScaledItemMaxWidth)
		{
			int num = ZoomValues.Length;
			int num2 = num - A.OF.IQ(42381);
			// Walks down from the end of the table to the first entry at which the item fits.
			while (num2 >= A.OF.IQ(42389) && (double)LongestScaledItemLength / ZoomValues[num2] > ScaledItemMaxWidth)
			{
				num2 -= A.OF.IQ(42385);
			}
			if (num2 >= A.OF.IQ(42393))
			{
				double num3 = ZoomValues[num2];
				double num4 = A.OF.iqe(42397);
				// Entries are filled from the top index downward, each one the previous times
				// num4; num4 is recomputed from num5 only when num5 passes the MaxScale-based
				// bound.
				double num5 = num3 * num4 * (double)(num - A.OF.IQ(42405));
				if (num5 > MaxScale / A.OF.iqe(42409))
				{
					num4 = num5 / (num * num3);
				}
				for (int num6 = num - A.OF.IQ(42417); num6 >= A.OF.IQ(42425); num6 -= A.OF.IQ(42421))
				{
					ZoomValues[num6] = num3;
					num3 *= num4;
				}
			}
			else
			{
				// No entry lets the item fit, so the start value comes from the ratio itself:
				// length 120000 over a maximum width of 600 gives 200 before it is quantized.
				double num7 = (double)LongestScaledItemLength / ScaledItemMaxWidth;
				num7 = (double)(((long)(num7 / A.OF.iqe(42429)) + A.OF.IQ(42437)) * A.OF.IQ(42441));
				double num8 = A.OF.iqe(42445);
				double num9 = num7 * num8 * (double)num;
				if (num9 > MaxScale / A.OF.iqe(42453))
				{
					num8 = num9 / (num * num7);
				}
				for (int num10 = num - A.OF.IQ(42461); num10 >= A.OF.IQ(42469); num10 -= A.OF.IQ(42465))
				{
					ZoomValues[num10] = num7;
					num7 *= num8;
				}
			}
		}
		// Assigning TimeUnitsPerPixel here fires HandleScaleChanged, so UpdateValue can run twice.
		if (TimeUnitsPerPixel > ZoomValues[A.OF.IQ(42473)])
		{
			TimeUnitsPerPixel = ZoomValues[A.OF.IQ(42477)];
		}
		else if (TimeUnitsPerPixel < ZoomValues[A.OF.IQ(42481)])
		{
			TimeUnitsPerPixel = ZoomValues[A.OF.IQ(42485)];
		}
		UpdateValue();
	}

	private void UpdateValue()
	{
		double timeUnitsPerPixel = TimeUnitsPerPixel;
		int num = A.OF.IQ(42489);
		for (int i = A.OF.IQ(42493); i < ZoomValues.Length; i += A.OF.IQ(42501))
		{
			if (timeUnitsPerPixel >= ZoomValues[i])
			{
				num = DecideIndex(timeUnitsPerPixel, i - A.OF.IQ(42497), i);
				break;
			}
		}
		// This flag is set around the slider write so that HandleScaleSliderValueChanged ignores
		// the move.
		_isUpdatingSlider = A.OF.IQ(42505) != 0;
		zoomSlider.SetCurrentValue(RangeBase.ValueProperty, (double)num);
		_isUpdatingSlider = A.OF.IQ(42509) != 0;
	}

	/// <summary>
	/// Returns whichever bracketing entry is nearer to scale, and a tie goes to smallIndex: entries
	/// 100 and 50 with scale 80 give distances 20 and 30, so smallIndex wins.
	/// </summary>
	private int DecideIndex(double scale, int smallIndex, int largeIndex)
	{
		double num = ZoomValues[smallIndex] - scale;
		double num2 = scale - ZoomValues[largeIndex];
		return (!(num > num2)) ? smallIndex : largeIndex;
	}

	private void HandleScaleSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
	{
		if (!_isUpdatingSlider)
		{
			_pendingZoomIndex = (int)e.NewValue;
			// Restarting the timer on each change delays the zoom until the slider rests, and only
			// the last index is applied.
			ZoomTimer.Stop();
			ZoomTimer.Start();
		}
	}

	private void HanldeZoomTimerTick(object sender, EventArgs e)
	{
		// The timer is stopped first so that one burst of slider moves yields a single zoom.
		ZoomTimer.Stop();
		int zoomIndex = _pendingZoomIndex;
		TimeUnitsPerPixel = ZoomValues[zoomIndex];
	}
}
