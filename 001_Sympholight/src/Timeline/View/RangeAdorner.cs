/*
 * Draws a thin dark-red outline from left with the given width, as tall as the adorned element's
 * desired size. Hit testing is off, so mouse input passes through to the element below.
 */
namespace Sympholight.Timeline.View
{
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Documents;

	internal sealed class RangeAdorner : Adorner
	{
		private readonly double width;
		private readonly double left;

		public RangeAdorner(UIElement adornedElement, double left, double width) : base(adornedElement)
		{
			this.left = left;
			this.width = width;
			this.IsHitTestVisible = false;
		}
		protected override void OnRender(DrawingContext drawingContext)
		{
			Rect rectangle = new Rect(AdornedElement.DesiredSize);
			rectangle.X = this.left;
			rectangle.Width = this.width;
			Brush opacityMask = null;
			Pen borderPen = new Pen(new SolidColorBrush(Colors.DarkRed), 0.5);
			drawingContext.DrawRectangle(opacityMask, borderPen, rectangle);
		}
	}
}
