using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Sympholight.Timeline.View
{
 /// <summary>
 /// Position of a stop
 /// </summary>
 public class ExclusiveStopPosition : StopPosition
 {

 string _caption;
 #region Variables
 /// <summary>
 /// The Brush to draw the stoplevel
 /// </summary>
 SolidColorBrush _brush;

 /// <summary>
 /// The UIElement displaing this stoplevel
 /// </summary>
 UIElement _drawing;

 /// <summary>
 /// The ID of the stop
 /// </summary>
 private readonly Guid _id;

 private object _content;
 #endregion Variables



 /// <summary>
 /// Initializes a new instance of the <see cref="Sympholight.Timeline.View.ExclusiveStopPosition" /> class.
 /// </summary>
 /// <param name="position">The position.</param>
 /// <param name="value">The value.</param>
 /// <param name="caption">The caption.</param>
 /// <param name="id">The id.</param>
 internal ExclusiveStopPosition(long position, double value, string caption, Guid id) : base(position, value, true)
 {
 _caption = caption;
 _id = id;
 }


 /// <summary>
 /// Gets or sets the caption.
 /// </summary>
 /// <value>
 /// The caption.
 /// </value>
 public string Caption
 {
 get { return _caption; }
 set
 {
 if (_caption != value)
 {
 _caption = value;
 // Clearing the cached drawing makes the next GetDrawing rebuild it with the new tooltip.
 _drawing = null;
 OnProprtyChanged("Caption");
 }
 }
 }

 /// <summary>
 /// Gets the ID.
 /// </summary>
 /// <value>
 /// The ID.
 /// </value>
 public Guid StopID { get { return _id; } }


 /// <summary>
 /// Gets or sets the content.
 /// </summary>
 /// <value>
 /// The content.
 /// </value>
 public object Content
 {
 get { return _content; }
 set { _content = value; }
 }


 /// <summary>
 /// Sets the brush used to draw the stop-level.
 /// </summary>
 /// <param name="brush">The brush to use.</param>
 public void SetBrush(SolidColorBrush brush)
 {
 _brush = brush;
 // The drawing is rebuilt on next use; SetBrush must be called before GetDrawing, which reads
 // _brush.
 _drawing = null;
 }

 /// <summary>
 /// Sets the top position.
 /// </summary>
 protected override void SetTopPosition()
 {
 // Assumes GetDrawing already ran; otherwise _drawing is null.
 Canvas.SetTop(_drawing, 0);
 }


 /// <summary>
 /// Gets the drawing.
 /// </summary>
 /// <returns>The UiElement to draw.</returns>
 internal override UIElement GetTriangle()
 {
 // Drawing is built once and cached until the caption or brush changes.
 if (_drawing == null)
 {
 Canvas c = new Canvas();

 Rectangle rect = new Rectangle();
 rect.Width = StopPosition.LineWidth * 2;
 rect.Height = StopPosition.CursorSize;
 // Alpha 128 of 255 makes the band about half transparent in the brush colour.
 rect.Fill = new SolidColorBrush(Color.FromArgb(128, _brush.Color.R, _brush.Color.G, _brush.Color.B));
 rect.Stroke = _brush;
 rect.ToolTip = _caption;
 c.Children.Add(rect);
 Canvas.SetTop(rect, 0);

 Polygon tri = new Polygon();
 // Downward triangle 12 wide and 7 high at the marker's left edge.
 tri.Points.Add(new Point(0, 0));
 tri.Points.Add(new Point(6, 7));
 tri.Points.Add(new Point(12, 0));
 tri.Stroke = _brush;
 tri.Fill = _brush;
 c.Children.Add(tri);

 _drawing = c;
 }

 return _drawing;
 }
 }
}
