using System;
using System.Windows;
using System.Windows.Controls;
using Sympholight.Timeline.ViewModel;
using System.Linq;
using System.Windows.Input;
using Sympholight.Timeline.View;
 
namespace Sympholight.Timeline.View
{
 /// <summary>
 /// Keyframe item on an animation layer; its Start is the time, Value is the level the chart draws.
 /// </summary>
 public class AnimationKey : TimelineBaseItem
 {

 /// <summary>
 /// Identifies the State dependency property.
 /// </summary>
 public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(KeyState), typeof(AnimationKey), new PropertyMetadata(KeyState.Inactive));

 /// <summary>
 /// Identifies the Value dependency property.
 /// </summary>
 public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(AnimationKey));

 /// <summary>
 /// Initializes static members of the <see cref="AnimationKey"/> class.
 /// </summary>
 static AnimationKey()
 {
 DefaultStyleKeyProperty.OverrideMetadata(typeof(AnimationKey), new FrameworkPropertyMetadata(typeof(AnimationKey)));
 }

 /// <summary>
 /// Initializes a new instance of the <see cref="AnimationKey"/> class.
 /// </summary>
 /// <param name="time">The time.</param>
 /// <param name="value">The value.</param>
 /// <param name="content">The content.</param>
 public AnimationKey(long time, double value, Sympholight.Timeline.ViewModel.IKeyContent content)
 {
 Start = time;
 // Length is given a value here, but OnLengthChanged always sets the drawn width to 0.
 Length = 1000;
 Context = content;
 // Content and key point at each other; content must not be null.
 content.Key = this;
 Value = value;
 }

 /// <summary>
 /// Gets or sets the state.
 /// </summary>
 /// <value>The state.</value>
 /// <summary>
 /// Places the key on its chart: across by Start at the current scale, up and down by Value
 /// within the layer's value range (the maximum at the top of the chart's key canvas).
 /// </summary>
 internal void UpdateChart()
 {
 setPosition();
 ValueRange range = (ParentLayer as AnimationLayer)?.Range;
 FrameworkElement canvas = VisualParent as FrameworkElement;
 if (range == null || canvas == null || range.Maximum <= range.Minimum)
 {
 return;
 }
 double y = (range.Maximum - Value) / (range.Maximum - range.Minimum) * canvas.ActualHeight;
 Canvas.SetTop(this, y - ActualHeight / 2.0);
 }

 internal KeyState State
 {
 get { return (KeyState)GetValue(StateProperty); }
 set { SetValue(StateProperty, value); }
 }

 /// <summary>
 /// Gets or sets the value.
 /// </summary>
 /// <value>The value.</value>
 public double Value
 {
 get { return (double)GetValue(ValueProperty); }
 set { SetValue(ValueProperty, value); }
 }

 /// <summary>
 /// Gets or sets the content.
 /// </summary>
 /// <value>The content.</value>
 public Sympholight.Timeline.ViewModel.IKeyContent Context { get; private set; }
 
 /// <summary>
 /// Deletes this instance.
 /// </summary>
 /// <returns></returns>
 public bool Delete()
 {
 if (ParentLayer != null)
 {
 RaiseEvent(new EffectItemChangedEventArgs(TimelineTrack.EffectItemChangedEvent, EffectItemChangedAction.Deleted, Context, ParentLayer));
 ParentLayer.RemoveItem(this);
 return true;
 }
 return false;
 }



 /// <summary>
 /// Raises the <see cref="E:LengthChanged" /> event.
 /// </summary>
 protected override void OnLengthChanged()
 {
 Width = 0;
 }

 /// <summary>
 /// Updates the position.
 /// </summary>
 protected override void UpdateStart()
 {
 base.UpdateStart();
 UpdateChart();
 }


 #region KeyState enum
 /// <summary>
 /// Describes the state of a AnimationKey
 /// </summary>
 internal enum KeyState
 {
 /// <summary>
 /// The Key is inactive
 /// </summary>
 Inactive,

 /// <summary>
 /// The Key is selected
 /// </summary>
 Selected
 }
 #endregion
 }


 /// <summary>
 /// Immutable minimum and maximum for key values.
 /// </summary>
 public class ValueRange
 {

 private readonly double _minimum;
 private readonly double _maximum;

 public ValueRange(double min, double max)
 {
 _minimum = min;
 _maximum = max;
 }

 public double Minimum { get { return _minimum; } }

 public double Maximum { get { return _maximum; } }

 }


 /// <summary>
 /// Item layer holding AnimationKey items and owning the TimelineChart that draws them.
 /// </summary>
 public class AnimationLayer : ItemLayer
 {
 private Animation.TimelineChart _chartItem;
 private ChartTypes _chartType;
 private ValueRange _range;

 /// <summary>
 /// Initializes a new instance of the <see cref="AnimationLayer"/> class.
 /// </summary>
 /// <param name="name">The name.</param>
 /// <param name="content">The content.</param>
 /// <param name="height">The height.</param>
 /// <param name="parentItem">The parent item.</param>
 /// <param name="index">The index.</param>
 public AnimationLayer(string name, Sympholight.Timeline.ViewModel.ILayerContent content, double height, TimelineBaseItem parentItem, int index)
 : base(content, height, parentItem, null, index)
 {
 Caption = name;
 }

 /// <summary>
 /// Gets the last frame.
 /// </summary>
 /// <value>The last frame.</value>
 public AnimationKey LastFrame
 {
 // Assumes Items keeps its order by time, so the last item is the last frame.
 get { return (Items.Count > 0) ? Items.Last() as AnimationKey : null; }
 }


 /// <summary>
 /// Gets or sets the type of the chart.
 /// </summary>
 /// <value>The type of the chart.</value>
 public ChartTypes ChartType
 {
 get { return _chartType; }
 set
 {
 if (_chartType != value)
 {
 _chartType = value;
 if (_chartItem != null)
 {
 // A chart already created takes a new chart type straight away.
 _chartItem.ChartType = _chartType;
 }
 }
 }
 }


 /// <summary>
 /// Gets or sets the range.
 /// </summary>
 /// <value>The range.</value>
 public ValueRange Range
 {
 get { return _range; }
 set
 {
 _range = value;
 }
 }

 /// <summary>
 /// Gets a value indicating whether [allow drop between].
 /// </summary>
 /// <value><c>true</c> if [allow drop between]; otherwise, <c>false</c>.</value>
 public override bool AllowDropBetween
 {
 get
 {
 return true;
 }
 set
 {
 }
 }

 public AnimationKey AddKeyFrame(int index, long time, double value, Sympholight.Timeline.ViewModel.IKeyContent content)
 {
 AnimationKey key = new AnimationKey(time, value, content);
 Items.Insert(index, key);
 // Every item after the insert point moves up one, so its content index is reset to match.
 for (int i = index + 1; i < Items.Count; ++i)
 {
 ((AnimationKey)Items[i]).Context.SetIndex(i);
 }
 return key;
 }

 /// <summary>
 /// Pops the layers.
 /// </summary>
 public override void PopLayers()
 {
 base.PopLayers();
 if (_chartItem != null)
 {
 // The chart is taken out of the visual tree so a new one can be made for this layer later.
 TimelineBaseTrack.RemoveFromParent(_chartItem);
 _chartItem = null;
 }
 }

 /// <summary>
 /// Deletes this instance.
 /// </summary>
 public override void Delete()
 {
 ((TimelineEffectItem)ParentItem).RemoveLayer(this);
 }


 /// <summary>
 /// Gets the key.
 /// </summary>
 /// <param name="position">The position.</param>
 /// <returns></returns>
 public AnimationKey GetKey(long position)
 {
 foreach (TimelineBaseItem item in Items)
 {
 // Only an exact time match counts; null means no key sits at that time.
 if (item.Start == position)
 {
 return item as AnimationKey;
 }
 }
 return null;
 }

 /// <summary>
 /// Creates the animation item.
 /// </summary>
 /// <returns>The new top-level TimelineBitem</returns>
 internal override TimelineTrackItem CreateTrackItem()
 {
 Animation.TimelineChart chart = new Animation.TimelineChart(this, ChartType);
 AddElement(chart);
 _chartItem = chart;
 return chart;
 }

 }
}
