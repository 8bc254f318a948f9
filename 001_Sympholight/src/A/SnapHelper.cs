/*
 * Computes a scroll offset when a time position nears either edge of the visible window, which
 * runs from the timeline's Offset to Offset plus maximum pixels in time units. SetTimeline must
 * run first because every method reads _timeline.
 */
using System;

namespace A;

internal static class SnapHelper
{
	private static Sympholight.Timeline.View.TimeLine _timeline;

	private static readonly long SnapDistance = A.OF.IQ(42682);

	private static readonly long SnapStep = A.OF.IQ(42686);

	internal static void SetTimeline(Sympholight.Timeline.View.TimeLine timeline)
	{
		_timeline = timeline;
	}

	internal static long GetSnapOffset(long scale, double maximum)
	{
		// For example, Offset 1000, 10 time units per pixel and maximum 500 give a window ending
		// at 6000, and positions outside the window get no snap.
		if (scale <= _timeline.Offset || scale >= _timeline.Offset + (long)Math.Round(maximum * _timeline.TimeUnitsPerPixel))
		{
			return A.OF.IQ(42654);
		}
		long num = SnapToEnd(scale, maximum);
		if (num > (long)A.OF.IQ(42658))
		{
			return num;
		}
		num = SnapToStart(scale);
		if (num > (long)A.OF.IQ(42662))
		{
			return -num;
		}
		return A.OF.IQ(42666);
	}

	private static long SnapToEnd(long scale, double maximum)
	{
		double timeUnitsPerPixel = _timeline.TimeUnitsPerPixel;
		long num = _timeline.Offset + (long)Math.Round(maximum * timeUnitsPerPixel);
		if (num - SnapDistance * timeUnitsPerPixel < scale && scale < num)
		{
			// The cast drops the fraction, so 2.5 time units per pixel count as 2.
			return SnapStep * (long)timeUnitsPerPixel;
		}
		return A.OF.IQ(42670);
	}

	private static long SnapToStart(long scale)
	{
		double timeUnitsPerPixel = _timeline.TimeUnitsPerPixel;
		if (_timeline.Offset == 0L)
		{
			return A.OF.IQ(42674);
		}
		if (_timeline.Offset < scale && scale < _timeline.Offset + SnapDistance * timeUnitsPerPixel)
		{
			return SnapStep * (long)timeUnitsPerPixel;
		}
		return A.OF.IQ(42678);
	}
}
