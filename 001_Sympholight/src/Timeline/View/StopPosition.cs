using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Sympholight.Timeline.View;

public class StopPosition : TimeScaledControl, IComparable, INotifyPropertyChanged
{
	private readonly GradientBrush _innerBrush;

	private readonly GradientBrush _skipInnerBrush;

	private UIElement _triangle;

	private bool _isSkipEnabled;

	private UIElement _line;

	private long _position;

	internal static int LineWidth = A.OF.IQ(42958);

	internal static double CursorSize = A.OF.iqe(42950);

	/// <summary>
	/// Height of the master track's layer, set by the track when its template is applied; the
	/// stop's line on the tracks below (GetVisualization) is drawn this much lower.
	/// </summary>
	internal static double LineHeight;

	private Canvas _framework;

	/// <summary>
	/// Negative values are clamped, and setting the current value again skips the redraw and the
	/// notification.
	/// </summary>
	public long Position
	{
		get
		{
			return _position;
		}
		set
		{
			if (_position != value)
			{
				_position = value;
				if (_position < A.OF.IQ(42774))
				{
					_position = A.OF.IQ(42778);
				}
				SetXPosition();
				OnProprtyChanged(A.MF.IQ(81348));
			}
		}
	}

	public bool IsSkipEnabled
	{
		get
		{
			return _isSkipEnabled;
		}
		set
		{
			if (_isSkipEnabled != value)
			{
				_isSkipEnabled = value;
				// The marker is dropped so its fill brush is rebuilt for the new skip state on the
				// next GetTriangle call.
				_triangle = null;
				OnProprtyChanged(A.MF.IQ(90312));
			}
		}
	}

	internal StopPosition(long initialPosition, double timeLineScale, bool isSkipEnabled)
	{
		_innerBrush = new RadialGradientBrush(Color.FromArgb((byte)A.OF.IQ(42886), (byte)A.OF.IQ(42890), (byte)A.OF.IQ(42894), (byte)A.OF.IQ(42898)), Color.FromArgb((byte)A.OF.IQ(42902), (byte)A.OF.IQ(42906), (byte)A.OF.IQ(42910), (byte)A.OF.IQ(42914)));
		_skipInnerBrush = new RadialGradientBrush(Color.FromArgb((byte)A.OF.IQ(42918), (byte)A.OF.IQ(42922), (byte)A.OF.IQ(42926), (byte)A.OF.IQ(42930)), Color.FromArgb((byte)A.OF.IQ(42934), (byte)A.OF.IQ(42938), (byte)A.OF.IQ(42942), (byte)A.OF.IQ(42946)));
		TimeUnitsPerPixel = timeLineScale;
		_position = initialPosition;
		_isSkipEnabled = isSkipEnabled;
	}

	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// Orders stops by Position; a null argument has its own fixed result, and any non-StopPosition
	/// throws.
	/// </summary>
	public int CompareTo(object obj)
	{
		if (obj == null)
		{
			return A.OF.IQ(42782);
		}
		if (obj is StopPosition stopPosition)
		{
			return Position.CompareTo(stopPosition.Position);
		}
		throw new ArgumentException(A.MF.IQ(90339));
	}

	protected virtual void SetTopPosition()
	{
		Canvas.SetTop(_triangle, A.OF.iqe(42786));
	}

	protected void OnProprtyChanged(string name)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}

	internal virtual UIElement GetTriangle()
	{
		if (_triangle == null)
		{
			Rectangle triangle = new()
			{
				Width = LineWidth * A.OF.IQ(42794) - A.OF.IQ(42798),
				Height = CursorSize,
				Fill = (IsSkipEnabled ? _skipInnerBrush : _innerBrush),
				SnapsToDevicePixels = (A.OF.IQ(42802) != 0)
			};
			_triangle = triangle;
		}
		return _triangle;
	}

	internal virtual UIElement GetLine()
	{
		if (_line == null)
		{
			Line line = new()
			{
				Stroke = Brushes.Black,
				Opacity = A.OF.iqe(42806),
				StrokeThickness = A.OF.iqe(42814),
				X1 = A.OF.iqe(42822),
				Y1 = A.OF.iqe(42830),
				X2 = A.OF.iqe(42838),
				Y2 = A.OF.iqe(42846),
				UseLayoutRounding = (A.OF.IQ(42854) != 0)
			};
			_line = line;
		}
		return _line;
	}

	/// <summary>
	/// Floor keeps the marker on a whole pixel. The line and the triangle share that x, with the
	/// triangle shifted left by LineWidth so it centres on the line.
	/// </summary>
	internal void SetXPosition()
	{
		double timeUnitsPerPixel = TimeUnitsPerPixel;
		if (timeUnitsPerPixel > A.OF.iqe(42858))
		{
			// Both the marker and the line are created lazily here, because Position can be set
			// before either exists.
			double num = Math.Floor((double)_position / timeUnitsPerPixel) + A.OF.iqe(42866);
			_triangle = GetTriangle();
			if (_line == null)
			{
				_line = GetLine();
				_line.SnapsToDevicePixels = (A.OF.IQ(42874) != 0);
			}
			SetTopPosition();
			Canvas.SetLeft(_triangle, num - (double)LineWidth + A.OF.iqe(42878));
			Canvas.SetLeft(_line, num);
		}
	}

	/// <summary>
	/// The stop's marker and line on one canvas, for the master track's layer; the same canvas on
	/// every call.
	/// </summary>
	internal UIElement GetFramework()
	{
		if (_framework == null)
		{
			_framework = new Canvas();
		}
		return _framework;
	}

	/// <summary>
	/// Places the marker and line at the stop's position, putting a marker rebuilt since the last
	/// call (after IsSkipEnabled changed) on the canvas.
	/// </summary>
	internal void UpdateDrawing()
	{
		SetXPosition();
		Canvas canvas = (Canvas)GetFramework();
		if (_triangle != null && !canvas.Children.Contains(_triangle))
		{
			canvas.Children.Clear();
			canvas.Children.Add(_triangle);
			canvas.Children.Add(_line);
		}
	}

	/// <summary>
	/// A new vertical line at the stop's position, for the timeline's stop line canvas over the
	/// tracks.
	/// </summary>
	internal UIElement GetVisualization()
	{
		Line line = new()
		{
			Stroke = Brushes.Black,
			StrokeThickness = LineWidth,
			Y1 = LineHeight,
			Y2 = SystemParameters.VirtualScreenHeight,
			SnapsToDevicePixels = true,
			IsHitTestVisible = false
		};
		if (TimeUnitsPerPixel > 0.0)
		{
			Canvas.SetLeft(line, Math.Floor((double)_position / TimeUnitsPerPixel));
		}
		return line;
	}
}
