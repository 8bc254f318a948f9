/*
 * Single shared selection state for the timeline: a set of selected item contents, plus one slot
 * each for layer, sub-layer, key frame, animation, section and marker. Adding or removing items
 * writes each item's EffectItem.ItemState, and the KeyFrame and Section setters restore the old
 * object's state and mark the new one. Setting a non-null Layer clears Section. None of these
 * mutators raises SelectionChanged; callers do so through RaiseSelectionChanged.
 */
using Sympholight.Timeline.ViewModel;
using System;
using System.Collections.Generic;

namespace Sympholight.Timeline.View
{
  public class TimelineSelection
  {
    /// <summary>
    /// The private constructor and the static _instance make this a single shared object.
    /// </summary>
    private TimelineSelection()
    {
      this._items = new HashSet<IItemContent>();
    }

    public static TimelineSelection Instance
    {
      get
      {
        return _instance;
      }
    }

    public AnimationLayer Animation
    {
      get
      {
        return this._animation;
      }
      set
      {
        this._animation = value;
      }
    }

    public bool AddItem(IItemContent item)
    {
      bool result = A.OF.IQ(46510) != 0;
      // Items without an EffectItem are ignored and get the default result.
      if (((item != null) ? item.EffectItem : null) != null)
      {
        // HashSet.Add returns false for a duplicate, but the state write and LastSelectedItem
        // still happen.
        result = this._items.Add(item);
        item.EffectItem.ItemState = (TimelineEffectItem.TimelineItemState)A.OF.IQ(46514);
        this.LastSelectedItem = item;
      }
      return result;
    }

    public void AddItems(List<IItemContent> items)
    {
      // Per-item results are discarded; a null list throws on enumeration.
      foreach (IItemContent item in items)
      {
        this.AddItem(item);
      }
    }

    public List<IItemContent> Items
    {
      get
      {
        // Returns a copy, so callers can change the selection while iterating. The order is
        // whatever the HashSet gives.
        return new List<IItemContent>(this._items);
      }
    }

    public List<IItemContent> BaseItems
    {
      get
      {
        return new List<IItemContent>(this._items);
      }
    }

    public bool RemoveItem(IItemContent item)
    {
      if (item == null)
      {
        return A.OF.IQ(46518) != 0;
      }
      // Even an item that was not selected gets its state reset, and LastSelectedItem is cleared
      // either way.
      bool result = this._items.Remove(item);
      if (item.EffectItem != null)
      {
        item.EffectItem.ItemState = (TimelineEffectItem.TimelineItemState)A.OF.IQ(46522);
      }
      this.LastSelectedItem = null;
      return result;
    }

    public void RemoveAllItems()
    {
      // Iterates over a copy. AddItem admits only items with an EffectItem, which this loop relies
      // on.
      foreach (IItemContent item in new List<IItemContent>(this._items))
      {
        item.EffectItem.ItemState = (TimelineEffectItem.TimelineItemState)A.OF.IQ(46526);
      }
      this._items.Clear();
      this.LastSelectedItem = null;
    }

    public void Clear()
    {
      // The Section setter is called explicitly because clearing Layer with null does not clear
      // Section. The KeyFrame and Section setters reset the old objects' states.
      this.RemoveAllItems();
      this.Layer = null;
      this.SubLayer = null;
      this.KeyFrame = null;
      this.Animation = null;
      this.Section = null;
      this.Marker = null;
    }

    /// <summary>
    /// The empty default lets RaiseSelectionChanged run with no subscribers without a null check.
    /// </summary>
    public event Action SelectionChanged = () => { };

    public void RaiseSelectionChanged()
    {
      this.SelectionChanged();
    }

    public AnimationKey KeyFrame
    {
      get
      {
        return this._keyFrame;
      }
      set
      {
        // A reference check, so setting the same key again does not re-mark it.
        if (value != this._keyFrame)
        {
          if (this._keyFrame != null)
          {
            this._keyFrame.State = (AnimationKey.KeyState)A.OF.IQ(46494);
          }
          this._keyFrame = value;
          if (this._keyFrame != null)
          {
            this._keyFrame.State = (AnimationKey.KeyState)A.OF.IQ(46498);
          }
        }
      }
    }

    public IItemContent LastSelectedItem
    {
      get
      {
        return this._lastSelectedItem;
      }
      set
      {
        this._lastSelectedItem = value;
      }
    }

    public TimelineLayer Layer
    {
      get
      {
        return this._layer;
      }
      set
      {
        if (value != null)
        {
          // Goes through the Section setter so the old section's state is reset before the layer
          // is stored.
          this.Section = null;
        }
        this._layer = value;
      }
    }

    public ExclusiveStopPosition Marker
    {
      get
      {
        return this._marker;
      }
      set
      {
        this._marker = value;
      }
    }

    public Section Section
    {
      get
      {
        return this._section;
      }
      set
      {
        // Uses object.Equals, so a distinct but equal section counts as unchanged.
        if (!object.Equals(value, this._section))
        {
          if (this._section != null)
          {
            this._section.State = (Section.SectionState)A.OF.IQ(46502);
          }
          this._section = value;
          if (this._section != null)
          {
            this._section.State = (Section.SectionState)A.OF.IQ(46506);
          }
        }
      }
    }

    public TimelineLayer SubLayer
    {
      get
      {
        return this._subLayer;
      }
      set
      {
        this._subLayer = value;
      }
    }

    internal bool IsAnimationChartEditable()
    {
      if (this.Animation != null && (int)this.Animation.ChartType != A.OF.IQ(46530))
      {
        return A.OF.IQ(46534) != 0;
      }
      return A.OF.IQ(46538) != 0;
    }

    internal bool CanSetLinearInterpolation()
    {
      return this.Animation != null && this.Animation.ChartType != ChartTypes.Linear;
    }

    internal bool CanSetStepInterpolation()
    {
      return this.Animation != null && this.Animation.ChartType != ChartTypes.Step;
    }

    internal bool HasAnimationChart()
    {
      if (this.Animation != null && (int)this.Animation.ChartType != 0)
      {
        return A.OF.IQ(46542) != 0;
      }
      return A.OF.IQ(46546) != 0;
    }

    internal bool CanDelete()
    {
      // Any selected item, layer, section or marker gives a fixed result; otherwise the result is
      // whether an animation is set. A key frame that is the first or the last item of the
      // animation, compared by reference, then overrides that result.
      bool result = (this._items.Count > A.OF.IQ(46550) || this.Layer != null || this.Section != null || this.Marker != null) ? A.OF.IQ(46554) != 0 : this.Animation != null;
      if (this.KeyFrame != null && this.Animation != null && (this.KeyFrame == this.Animation.Items[A.OF.IQ(46558)] || this.KeyFrame == this.Animation.Items[this.Animation.Items.Count - A.OF.IQ(46562)]))
      {
        result = (A.OF.IQ(46566) != 0);
      }
      return result;
    }

    private readonly HashSet<IItemContent> _items;

    private AnimationKey _keyFrame;

    private TimelineLayer _layer;

    private Section _section;

    private AnimationLayer _animation;

    private IItemContent _lastSelectedItem;

    private ExclusiveStopPosition _marker;

    private TimelineLayer _subLayer;

    /// <summary>
    /// Created eagerly when the type initializes.
    /// </summary>
    private static readonly TimelineSelection _instance = new TimelineSelection();
  }
}
