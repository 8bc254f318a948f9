// Compile-only stand-in for Actipro's micro charts: the line series the timeline's keyframe chart
// holds as a template part and hands its keys to; it draws nothing.
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.MicroCharts
{
    /// <summary>A line series of a micro chart; its items are the chart's data points.</summary>
    public class MicroLineSeries : ItemsControl
    {
    }
}
