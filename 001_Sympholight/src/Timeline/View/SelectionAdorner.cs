/*
 * Marks the adorned element with a red bar 3 units wide just past its right edge, as tall as its
 * desired size and raised 3 units above its top.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Sympholight.Timeline.View
{
    internal sealed class SelectionAdorner : Adorner
    {
        public SelectionAdorner(UIElement adornedElement) : base(adornedElement)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Get the Element Size
            var rect1 = new Rect(this.AdornedElement.DesiredSize)
                        {
                                X = this.AdornedElement.DesiredSize.Width,
                                Width = 3,
                                Y = -3
                        };
            var myBrush = Brushes.Red;
            drawingContext.DrawRectangle(myBrush, null, rect1);
        }

        /// <summary>
        /// Requests a new render on every measure pass, so the bar follows the element's width when
        /// it changes.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            var result = base.MeasureOverride(constraint);
            this.InvalidateVisual();
            return result;
        }
    }
}
