/*
 * A timeline block spanning the time between two StopPosition markers, drawn with a Canvas left
 * and a Width that come from Start and Length divided by TimeUnitsPerPixel. Its name goes into the
 * template's text block, and hovering toggles Highlight.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Sympholight.Timeline.View;

[TemplatePart(Type = typeof(TextBlock), Name = "PART_Text")]
public class Section : TimeScaledControl
{
	internal enum SectionState
	{
		Inactive,
		Selected
	}

	internal static readonly DependencyProperty HighlightProperty = DependencyProperty.Register(A.MF.IQ(90293), typeof(bool), typeof(Section), new PropertyMetadata((object)(A.OF.IQ(42726) != 0)));

	internal static readonly DependencyProperty StateProperty = DependencyProperty.Register(A.MF.IQ(89412), typeof(SectionState), typeof(Section), new PropertyMetadata((SectionState)A.OF.IQ(42730)));

	private readonly string _name;

	private TextBlock _textBlock;

	private object _content;

	private StopPosition _left;

	private readonly StopPosition _right;

	private static string DescriptionText;

	public object Content
	{
		get
		{
			return _content;
		}
		private set
		{
			_content = value;
		}
	}

	public long End => Right.Position;

	public long Length
	{
		get
		{
			// The two stops may lie in either order, so the span is taken as absolute and is never
			// shorter than MinimumLength.
			long num = System.Math.Abs(End - Start);
			if (num >= MinimumLength)
			{
				return num;
			}
			return MinimumLength;
		}
	}

	/// <summary>
	/// This is MousePrecision pixels in time units, which keeps the box that many pixels wide: 4
	/// pixels at 25 units per pixel is 100.
	/// </summary>
	public long MinimumLength => (long)((double)MousePrecision * TimeUnitsPerPixel);

	public long Start
	{
		get
		{
			if (Left != null)
			{
				return Left.Position;
			}
			return A.OF.IQ(42690);
		}
	}

	internal bool Highlight
	{
		get
		{
			return (bool)GetValue(HighlightProperty);
		}
		set
		{
			SetValue(HighlightProperty, value);
		}
	}

	internal StopPosition Left
	{
		get
		{
			return _left;
		}
		private set
		{
			_left = value;
		}
	}

	internal StopPosition Right => _right;

	internal SectionState State
	{
		get
		{
			return (SectionState)GetValue(StateProperty);
		}
		set
		{
			SetValue(StateProperty, value);
		}
	}

	public Section(StopPosition left, StopPosition right, string name, object content)
	{
		Left = left;
		_right = right;
		_name = name;
		Content = content;
	}

	public override void OnApplyTemplate()
	{
		_textBlock = (TextBlock)GetTemplateChild(A.MF.IQ(90274));
		// The template may lack the text block, and the name is then not shown.
		if (_textBlock != null)
		{
			_textBlock.Text = _name;
		}
		base.OnApplyTemplate();
	}

	protected override void OnMouseEnter(MouseEventArgs e)
	{
		base.OnMouseEnter(e);
		Highlight = A.OF.IQ(42710) != 0;
	}

	protected override void OnMouseLeave(MouseEventArgs e)
	{
		base.OnMouseLeave(e);
		Highlight = A.OF.IQ(42714) != 0;
	}

	internal bool Contains(long timePosition)
	{
		// A position before Start is rejected at once; otherwise the result depends only on
		// whether timePosition lies past End.
		if (Start > timePosition)
		{
			return A.OF.IQ(42698) != 0;
		}
		return (timePosition > End ? 1 : 0) == A.OF.IQ(42694);
	}

	internal void ExtendLeft(Section section)
	{
		// This section takes the other section's left stop and now begins where that one began;
		// Width and Canvas left stay stale until SetXPosition runs.
		Left = section.Left;
	}

	protected override void OnScaleChanged()
	{
		double timeUnitsPerPixel = TimeUnitsPerPixel;
		if (timeUnitsPerPixel > A.OF.iqe(42718))
		{
			// Only Width follows the scale here; the left edge moves in SetXPosition.
			Width = (double)Length / timeUnitsPerPixel;
		}
		base.OnScaleChanged();
	}

	internal virtual void SetXPosition()
	{
		double timeUnitsPerPixel = TimeUnitsPerPixel;
		if (timeUnitsPerPixel > A.OF.iqe(42702))
		{
			double value = (double)Start / timeUnitsPerPixel;
			Width = (double)Length / timeUnitsPerPixel;
			Canvas.SetLeft(this, value);
		}
	}
}
