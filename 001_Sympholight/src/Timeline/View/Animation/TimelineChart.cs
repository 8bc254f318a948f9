using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.MicroCharts;
using System.Collections.ObjectModel;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Collections.Specialized;

namespace Sympholight.Timeline.View.Animation
{
 [TemplatePart(Type = typeof(TimelineChart), Name = "PART_Caption")]
 [TemplatePart(Type = typeof(TimelineChart), Name = "PART_Chart")]
 [TemplatePart(Type = typeof(TimelineChart), Name = "PART_KeyCanvas")]
 [TemplatePart(Type = typeof(TimelineChart), Name = "PART_LineSeries")]
 internal sealed class TimelineChart : TimelineTrackItem
 {

 private readonly string _caption;

 private MicroLineSeries _lineSeries;

 private AnimationKey _selectedItem;
 private Canvas _keyPanel;

 private AnimationKey _selectedKey;

 private int _mouseOffset;

 private long _pressStart;


 /// <summary>
 /// Identifies the chart type dependency property.
 /// </summary>
 public static readonly DependencyProperty ChartTypeProperty = DependencyProperty.Register("ChartType", typeof(ChartTypes), typeof(TimelineChart));

 /// <summary>
 /// Identifies the keys dependency property.
 /// </summary>
 public static readonly DependencyProperty KeysProperty = DependencyProperty.Register("Keys", typeof(ObservableCollection<AnimationKey>), typeof(TimelineChart));


 private static string MicroChartPart = "PART_Chart";
 private static string LineSeriesPart = "PART_LineSeries";

 /// <summary>
 /// The Key canvas part
 /// </summary>
 private static string KeyCanvasPart = "PART_KeyCanvas";

 /// <summary>
 /// The Caption part
 /// </summary>
 private static string CaptionPart = "PART_Caption";


 /// <summary>
 /// Identifies the Selection routed event.
 /// </summary>
 public static readonly RoutedEvent SelectionEvent = EventManager.RegisterRoutedEvent("Selection", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TimelineChart));

 /// <summary>
 /// Identifies the AnimationChanged routed event.
 /// </summary>
 public static readonly RoutedEvent AnimationChangedEvent = EventManager.RegisterRoutedEvent("AnimationChanged", RoutingStrategy.Tunnel, typeof(AnimationKeyChangedEventHandler), typeof(AnimationLayer));


 /// <summary>
 /// Initializes static members of the <see cref="TimelineChart"/> class.
 /// </summary>
 static TimelineChart()
 {
 //This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
 DefaultStyleKeyProperty.OverrideMetadata(typeof(TimelineChart), new FrameworkPropertyMetadata(typeof(TimelineChart)));
 }

 /// <summary>
 /// Snap targets collected at the start of a left-button drag; they stay fixed until the next
 /// press.
 /// </summary>
 private List<long> _affectedPositions = new List<long>();

 /// <summary>
 /// Initializes a new instance of the <see cref="TimelineChart"/> class.
 /// </summary>
 /// <param name="layer">The layer.</param>
 /// <param name="chartType">Type of the chart.</param>
 public TimelineChart(AnimationLayer layer, ChartTypes chartType) : base(layer)
 {
 _caption = layer.Caption;
 Keys = new ObservableCollection<AnimationKey>();
 ChartType = chartType;
 // The range is read once here, so later changes to the layer's Range do not reach this chart.
 _range = layer.Range;
 // Each key goes in through AddKey, so Keys ends up ordered by Start whatever order the layer
 // holds them in.
 foreach (TimelineBaseItem item in layer.Items)
 {
 AddKey((AnimationKey)item);
 }
 // From here on, adds and removes on the layer are mirrored into Keys for the life of this chart.
 layer.Items.CollectionChanged += new NotifyCollectionChangedEventHandler(HandleItemsCollectionChanged);
 // A key whose Start changes is taken out and put back in, which keeps Keys sorted after a drag or
 // an edit.
 AddHandler(TimelineBaseItem.ItemPostionChangedEvent, new RoutedEventHandler(OnItemStartChanged));
 }

 /// <summary>
 /// Gets or sets the type of the chart.
 /// </summary>
 /// <value>The type of the chart.</value>
 public ChartTypes ChartType
 {
 get { return (ChartTypes)GetValue(ChartTypeProperty); }
 set { SetValue(ChartTypeProperty, value); }
 }

 /// <summary>
 /// Gets or sets the keys.
 /// </summary>
 /// <value>The keys.</value>
 public ObservableCollection<AnimationKey> Keys
 {
 get { return (ObservableCollection<AnimationKey>)GetValue(KeysProperty); }
 set { SetValue(KeysProperty, value); }
 }


 private readonly ValueRange _range;
 /// <summary>
 /// Gets the range.
 /// </summary>
 /// <value>The range.</value>
 public ValueRange Range
 {
 get { return _range; }
 }

 /// <summary>
 /// Gets or sets the selected key.
 /// </summary>
 /// <value>The selected key.</value>
 internal AnimationKey SelectedKey
 {
 get { return _selectedKey; }
 private set
 {
 // Only the old and new keys change state, so at most one key shows as Selected.
 if (_selectedKey!= value)
 {
 if (_selectedKey != null)
 {
 _selectedKey.State = AnimationKey.KeyState.Inactive;
 }
 _selectedKey = value;
 if (_selectedKey != null)
 {
 _selectedKey.State = AnimationKey.KeyState.Selected;
 }
 }
 }
 }


 /// <summary>
 /// Occurs when [animation changed].
 /// </summary>
 public event AnimationKeyChangedEventHandler AnimationChanged
 {
 add { AddHandler(AnimationChangedEvent, value); }
 remove { RemoveHandler(AnimationChangedEvent, value); }
 }

 /// <summary>
 /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
 /// </summary>
 public override void OnApplyTemplate()
 {
 base.OnApplyTemplate();

 // The template parts may be missing; AddKeys checks both fields for null before using them.
 _lineSeries = (MicroLineSeries)GetTemplateChild(LineSeriesPart);
 _keyPanel = (Canvas)GetTemplateChild(KeyCanvasPart);

 TextBlock textBlock = (TextBlock)GetTemplateChild(CaptionPart);
 if (textBlock != null)
 {
 textBlock.Text = _caption;
 }
 // Keys added before the template was applied get their visuals only at this point.
 AddKeys();
 }

 /// <summary>
 /// Gets the layer.
 /// </summary>
 /// <param name="index">The index.</param>
 /// <returns></returns>
 public override ItemLayer GetLayer(int index)
 {
 return null;
 }

 /// <summary>
 /// Gets the required layers.
 /// </summary>
 /// <param name="level">The level.</param>
 /// <returns></returns>
 public override int GetRequiredLayers(int level)
 {
 return 1;
 }

 /// <summary>
 /// Called when [scale changed].
 /// </summary>
 protected override void OnScaleChanged()
 {
 base.OnScaleChanged();
 foreach (AnimationKey key in Keys)
 {
 key.TimeUnitsPerPixel = TimeUnitsPerPixel;
 }
 }

 /// <summary>
 /// Called when [length changed].
 /// </summary>
 protected override void OnLengthChanged()
 {
 base.OnLengthChanged();
 // The last key is pinned to the track length, so the curve always reaches the end.
 AnimationKey lastframe = ((AnimationLayer)Layer).LastFrame;
 if (lastframe != null)
 {
 lastframe.Start = Length;
 }
 }


 /// <summary>
 /// Called before <see cref="E:System.Windows.UIElement.MouseLeftButtonDown" /> occurs.
 /// </summary>
 /// <param name="e">Event data for the event.</param>
 protected override void OnMouseDown(MouseButtonEventArgs e)
 {
 // A new press clears the drag countdown that OnMouseMove reads.
 _mouseOffset = 0;
 base.OnMouseDown(e);
 // Pixel X times time units per pixel gives a time. At 500 units per pixel, x = 12.4 gives 6200.
 long pos = (long)Math.Round(e.GetPosition(_keyPanel).X * TimeUnitsPerPixel);
 _selectedItem = FindKey(pos);
 if (_selectedItem != null)
 {
 _pressStart = _selectedItem.Start;
 if (Mouse.Capture(this))
 {
 if (e.ChangedButton == MouseButton.Left)
 {
 // The key canvas stops taking hits while dragging, so moves reach this track and not the key
 // under the pointer.
 _keyPanel.IsHitTestVisible = false;
 _affectedPositions = Layer.CollectTimelinePositions();
 }
 }
 }
 // A press with no key near it clears the selection.
 SelectedKey = _selectedItem;
 RaiseEvent(new RoutedEventArgs(TimelineChart.SelectionEvent, this));
 }

 /// <summary>
 /// Called before <see cref="E:System.Windows.UIElement.MouseMove" /> occurs.
 /// </summary>
 /// <param name="e">Event data for the event.</param>
 protected override void OnMouseMove(MouseEventArgs e)
 {
 base.OnMouseMove(e);
 if (_selectedItem != null)
 {
 // Moves happen only while _mouseOffset is 10 or less; a larger value skips one move for each unit
 // above 10.
 if (_mouseOffset <= 10)
 {
 long newPos = (long)Math.Round(e.GetPosition(_keyPanel).X * TimeUnitsPerPixel);
 Move(newPos);
 }
 else
 {
 _mouseOffset -= 1;
 }
 }
 }

 /// <summary>
 /// Called before <see cref="E:System.Windows.UIElement.MouseLeftButtonUp" /> occurs.
 /// </summary>
 /// <param name="e">Event data for the event.</param>
 protected override void OnMouseUp(MouseButtonEventArgs e)
 {
 base.OnMouseUp(e);
 ReleaseMouseCapture();
 // A dragged key is reported once, where it was dropped.
 if (_selectedItem != null && _selectedItem.Start != _pressStart)
 {
 RaiseEvent(new AnimationKeyChangedEventArgs(AnimationChangedEvent, AnimationKeyChangedAction.MoveKey, _selectedItem, (AnimationLayer)Layer));
 }
 _selectedItem = null;
 _keyPanel.IsHitTestVisible = true;
 }

 /// <summary>
 /// Called before <see cref="E:System.Windows.UIElement.MouseLeftButtonDown" /> occurs.
 /// </summary>
 /// <param name="e">Event data for the event.</param>
 protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
 {
 base.OnMouseDoubleClick(e);
 long pos = (long)Math.Round(e.GetPosition(_keyPanel).X * TimeUnitsPerPixel);
 AnimationKey keyframe = FindKey(pos);
 if (keyframe != null)
 {
 // The first and last keys cannot be deleted, so the curve always has both ends.
 if (keyframe != Keys.First() && keyframe != Keys.Last())
 {
 keyframe.Delete();
 }
 }
 else
 {
 //create a key frame
 RaiseEvent(new AnimationKeyChangedEventArgs(AnimationChangedEvent, pos, (AnimationLayer)Layer));
 }
 }
 
 /// <summary>
 /// Moves the selected item.
 /// </summary>
 /// <param name="pos">The pos.</param>
 internal void MoveSelectedItem(long pos)
 {
 // The offset is added to the current pointer time and not to the key's own Start.
 long currentPos = (long)Math.Round(Mouse.GetPosition(_keyPanel).X * TimeUnitsPerPixel);
 if (_selectedItem != null)
 {
 Move(currentPos + pos);
 }
 }

 /// <summary>
 /// Handles the items collection changed.
 /// </summary>
 /// <param name="sencer">The sencer.</param>
 /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs" /> instance containing the event data.</param>
 private void HandleItemsCollectionChanged(object sencer, NotifyCollectionChangedEventArgs e)
 {
 // Detach the series before modifying the collection to avoid unnecessary re-rendering.
 if (_lineSeries != null)
 {
 _lineSeries.ItemsSource = null;
 }

 // Only the first added or removed item is handled; other actions rebuild Keys from the layer.
 switch (e.Action)
 {
 case NotifyCollectionChangedAction.Add:
 AddKey((AnimationKey)e.NewItems[0]);
 break;
 case NotifyCollectionChangedAction.Remove:
 AnimationKey toRemove = (AnimationKey)e.OldItems[0];
 Keys.Remove(toRemove);
 break;
 default:
 FillKeys();
 break;
 }
 // Visuals are rebuilt in full and the series is attached again after any change.
 AddKeys();
 }


 /// <summary>
 /// Adds the key.
 /// </summary>
 /// <param name="item">The item.</param>
 private void AddKey(AnimationKey item)
 {
 int ix = 0;
 // Inserts after keys with a smaller Start and before any key at the same time, so ties keep the
 // newer key first.
 while (Keys.Count > ix && Keys[ix].Start < item.Start)
 {
 ++ix;
 }
 Keys.Insert(ix, item);
 }

 /// <summary>
 /// Replaces the keys.
 /// </summary>
 private void FillKeys()
 {
 Keys.Clear();
 foreach (TimelineBaseItem item in Layer.Items)
 {
 Keys.Add((AnimationKey)item);
 }
 }


 /// <summary>
 /// Adds the keys.
 /// </summary>
 private void AddKeys()
 {
 if (_keyPanel != null)
 {
 _keyPanel.Children.Clear();
 double scale = TimeUnitsPerPixel;
 foreach (AnimationKey key in Keys)
 {
 // A key is placed on the canvas only if RemoveFromParent returns true.
 if (TimelineBaseTrack.RemoveFromParent(key))
 {
 _keyPanel.Children.Add(key);
 key.TimeUnitsPerPixel = scale;
 key.UpdateChart();
 }
 }
 }
 if (_lineSeries != null)
 {
 _lineSeries.ItemsSource = Keys;
 }
 }

 /// <summary>
 /// Finds the key.
 /// </summary>
 /// <param name="pos">The pos.</param>
 /// <returns></returns>
 private AnimationKey FindKey(long pos)
 {
 // Hit radius is 8 pixels turned into time units. At 500 units per pixel it is 4000.
 long threshold = (long)(8 * TimeUnitsPerPixel);
 long distance = long.MaxValue;
 AnimationKey returnKey = null;
 foreach (AnimationKey key in Keys)
 {
 long curDistance;
 // Absolute distance is taken by hand; the first key with the smallest distance wins a tie.
 if (key.Start < pos)
 {
 curDistance = pos - key.Start;
 }
 else
 {
 curDistance = key.Start - pos;

 }
 if (curDistance < distance)
 {
 returnKey = key;
 distance = curDistance;
 }
 }
 if (distance <= threshold)
 {
 return returnKey;
 }
 return null;
 }

    /// <summary>
    /// Moves the specified pos.
    /// </summary>
    /// <param name="pos">The pos.</param>
 private void Move(long pos)
 {
   if (_selectedItem != null)
     {
       int ix = Keys.IndexOf(_selectedItem);
       // End keys never move; only inner keys can be dragged.
       if (ix > 0 && ix < Keys.Count-1)
         {
           long l = CalculateLength(_selectedItem.Start, pos - _selectedItem.Start);
           
           long newpos = _selectedItem.Start + l;
           long leftbound = Keys[ix - 1].Start;

           long rightbound = Keys[ix + 1].Start;
           // The key stays at least one unit from each neighbour. Neighbours at 1000 and 3000
           // limit it to 1001 through 2999.
           if (newpos <= leftbound)
           {
             newpos = leftbound + 1;
           }
           else if (newpos >= rightbound)
           {
             newpos = rightbound - 1;
           }
           _selectedItem.Start = newpos;
         }
     }
 }

 /// <summary>
 /// Calculates the length.
 /// </summary>
 /// <param name="start">The start.</param>
 /// <param name="length">The length.</param>
 /// <returns></returns>
 private long CalculateLength(long start, long length)
 {
 long snapped = SnapUtility.GetSnapPosition(start + length, _affectedPositions);
 // A snap result of zero or less means no snap, so the raw length is kept.
 if (snapped > 0)
 {
 length = snapped - start;
 }
 return length;
 }


 /// <summary>
 /// Called when [item start changed].
 /// </summary>
 /// <param name="sender">The sender.</param>
 /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
 private void OnItemStartChanged(object sender, RoutedEventArgs e)
 {
 AnimationKey item = e.OriginalSource as AnimationKey;
 if (item != null)
 {
 Keys.Remove(item);
 AddKey(item);
 }
 }
 }
}
