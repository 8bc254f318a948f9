/*
 * Draws outline rectangles over the adorned element, each as tall as its desired size. The first
 * has width length and starts at X 0, then one follows per projectedColors entry, using the entry
 * as its width. The fill is fully transparent, so only the 2-wide wheat outline shows, and hit
 * testing is off.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Sympholight.Timeline.View
{
    internal sealed class AmbientAdorner : Adorner
    {
        private readonly List<double> projectedColors;
        private readonly double Height = 2;
        private readonly double length;

        public AmbientAdorner(UIElement adornedElement, double length, List<double> projectedColors) : base(adornedElement)
        {
            this.Height = 2.0;
            this.projectedColors = projectedColors;
            this.length = length;
            this.IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Get the Element Size
            var rect1 = new Rect(this.AdornedElement.DesiredSize);
            rect1.X = 0;
            rect1.Width = this.length;
            // The list rectangles start after a 2-unit gap: with length 100 and entries 10 and 20
            // they sit at X 102 and 112.
            var currentpos = this.Height + this.length;

            var myBrush = new SolidColorBrush(Color.FromScRgb(0.0f, 1f, 1f, 0.0f));
            var myPen = new Pen(new SolidColorBrush(Colors.Wheat), 2);
            drawingContext.DrawRectangle(myBrush, myPen, rect1);

            foreach (var thisrect in this.projectedColors)
            {
                var rect2 = new Rect(this.AdornedElement.DesiredSize);
                rect2.X = currentpos;
                rect2.Width = thisrect;
                currentpos += thisrect;
                drawingContext.DrawRectangle(myBrush, myPen, rect2);
            }
        }
    }
}
