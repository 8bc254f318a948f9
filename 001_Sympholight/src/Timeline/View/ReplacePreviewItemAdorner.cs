namespace Sympholight.Timeline.View
{
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Documents;

	/// <summary>
	/// The push preview of a dropped item: outlines the space the item needs (from its left edge,
	/// its length in pixels) and marks where each item of the layer it is dropped on lies (pixels
	/// relative to the item); it ignores hit tests so the mouse reaches the element below.
	/// </summary>
	internal sealed class ReplacePreviewItemAdorner : Adorner
	{
		private readonly double length;
		private readonly List<double> itemPositions;

		public ReplacePreviewItemAdorner(UIElement adornedElement, double length, List<double> itemPositions) : base(adornedElement)
		{
			this.length = length;
			this.itemPositions = itemPositions ?? new List<double>();
			this.IsHitTestVisible = false;
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			Rect rectangle = new Rect(AdornedElement.DesiredSize);
			rectangle.Width = this.length;
			Pen borderPen = new Pen(new SolidColorBrush(Colors.DarkRed), 0.5);
			drawingContext.DrawRectangle(null, borderPen, rectangle);
			foreach (double x in this.itemPositions)
			{
				drawingContext.DrawLine(borderPen, new Point(x, rectangle.Top), new Point(x, rectangle.Bottom));
			}
		}
	}
}
