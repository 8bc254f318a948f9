/*
 * Defines an indicator tag that marks errors in a syntax editor. A static constructor creates one
 * classification type and registers a highlighting style for it a single time. Every tag instance
 * reports that shared type, and the editor calls CreateGlyph to get a small red polygon sized to
 * the line's bounds. All brushes are frozen before use, so they cannot be modified afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation;

namespace MelleVio
{
    /// <summary>
    /// Represents a <see cref="IIndicatorTag"/> for error indicators.
    /// </summary>
    public class ErrorIndicatorTag : IndicatorClassificationTagBase
    {
        /// <summary>
        /// Runs once, before the first instance or static member is used, so the classification
        /// type and its style are registered only one time instead of once per tag.
        /// </summary>
        static ErrorIndicatorTag()
        {
            _classificationType = new ClassificationType("ErrorIndicator");

            var brush = new SolidColorBrush(Color.FromArgb(1, 255, 50, 50));
            var brush2 = new SolidColorBrush(Color.FromArgb(1, 255, 0, 0));

            brush.Freeze();
            brush2.Freeze();

            AmbientHighlightingStyleRegistry.Instance.Register(_classificationType, new HighlightingStyle { Background = brush2, Foreground = brush });
        }

        public ErrorIndicatorTag() 
        {
        }
        private static IClassificationType _classificationType;
        /// <summary>
        /// Every instance returns the same static classification, which is what links each tag to
        /// the style registered in the static constructor.
        /// </summary>
        public override IClassificationType ClassificationType
        {
            get { return _classificationType; }
        }

        public override FrameworkElement CreateGlyph(IEditorViewLine viewLine, TagSnapshotRange<IIndicatorTag> tagRange, Rect bounds)
        {
            var fillBrush = new SolidColorBrush(Color.FromArgb(1, 255, 50, 50));
            var strokeBrush = new SolidColorBrush(Color.FromArgb(1, 255, 0, 0));

            strokeBrush.Freeze();
            fillBrush.Freeze();

            // The side length is min(width, height) minus 4, rounded and then clamped to 9..15.
            // For example, bounds of 20x16 give 12, 30x30 give 15 and 10x10 give 9.
            var size = Math.Max(9, Math.Min(15, Math.Round(Math.Min(bounds.Width, bounds.Height) - 4)));
            var grid = new Grid { Width = size, Height = size };

            var polygon = new Polygon();

            polygon.Stroke = strokeBrush;
            polygon.Fill = fillBrush;
            polygon.StrokeThickness = 1;
            polygon.HorizontalAlignment = HorizontalAlignment.Center;
            polygon.VerticalAlignment = VerticalAlignment.Center;

            var points = new PointCollection();

            // Seven vertices are placed at 0, 0.4, 0.6 and 1 of the side along the square's edges,
            // and Polygon closes the outline from the last point back to the first.
            points.Add(new Point(0, 0.4 * size));
            points.Add(new Point(0.4*size, 0));
            points.Add(new Point(0.6*size, 0));
            points.Add(new Point(size, 0.4 * size));
            points.Add(new Point(size, 0.6 * size));
            points.Add(new Point(0.6*size, size));
            points.Add(new Point(0.4 * size, size));

            polygon.Points = points;
            grid.Children.Add(polygon);

            return grid;
        }
    }
}
