/*
 * Carries the details of an effect item edit through a WPF routed event: which action happened,
 * the affected item contents or keyframe, the layer they sit on, and that layer's context,
 * captured when the args are built. Each constructor fills only the fields its action needs and
 * leaves the rest null or default, so handlers should read the members that match Action.
 */
namespace Sympholight.Timeline.View
{
using System.Collections.Generic;
using System.Windows;
using Sympholight.Annotations;
using Sympholight.Timeline.ViewModel;

public class EffectItemChangedEventArgs : RoutedEventArgs
{
    readonly EffectItemChangedAction action;
    readonly Modifier modifier;
    readonly List<IItemContent> items;

    readonly TimelineEffectItem replaceItem;
    readonly IKeyContent keyframe;
    readonly TimelineLayer layer;
    readonly ILayerContent layerContext;

    /// <summary>
    /// Keyframe form. Items stays null and Modifier keeps its default. The context is read through
    /// the Layer property, which already holds parentLayer at that point.
    /// </summary>
    public EffectItemChangedEventArgs(RoutedEvent routedEvent, EffectItemChangedAction action, IKeyContent keyframe, TimelineLayer parentLayer)
        : base(routedEvent)
    {
        this.keyframe = keyframe;
        this.action = action;
        items = null;
        layer = parentLayer;
        layerContext = Layer?.Context;
    }

    public EffectItemChangedEventArgs(RoutedEvent routedEvent, EffectItemChangedAction action, IItemContent item, TimelineLayer layer, Modifier modifier=Modifier.None)
        : base(routedEvent)
    {
        this.action = action;
        // A single item is wrapped in a new one-element list, so handlers can iterate Items the
        // same way they do for a multi-selection.
        items = new List<IItemContent> {item};
        this.layer = layer;
        layerContext = layer?.Context;

        this.modifier = modifier;
    }

    public EffectItemChangedEventArgs(RoutedEvent routedEvent, EffectItemChangedAction action, List<IItemContent> items, TimelineLayer layer, Modifier modifier=Modifier.None)
        : base(routedEvent)
    {
        this.action = action;
        // The caller's list is stored by reference, so later changes made by the caller show
        // through Items.
        this.items = items;
        this.layer = layer;
        layerContext = layer?.Context;

        this.modifier = modifier;
    }

    /// <summary>
    /// Replacement form. replaceItem is the timeline item that takes the place of item, and
    /// Modifier stays at its default.
    /// </summary>
    public EffectItemChangedEventArgs(RoutedEvent routedEvent, EffectItemChangedAction action, IItemContent item, TimelineEffectItem replaceItem, TimelineLayer layer)
        : base(routedEvent)
    {
        this.action = action;
        items = new List<IItemContent> { item };
        this.replaceItem = replaceItem;
        this.layer = layer;
        layerContext = layer?.Context;
    }

    public EffectItemChangedAction Action => action;

    public Modifier Modifier => modifier;
    /// <summary>
    /// 複数選択を行っている場合、操作されるEffectのリストが渡されます。<br/>
    /// 通常は<see cref="ICustomTimeline.SelectedEffect"/>のリストです。
    /// </summary>
    public List<IItemContent> Items => items;

    /// <summary>
    /// <see cref="EffectItemChangedAction.ReplaceEffect"/>が指定された場合は、置き換えるTimeLineItemが渡されます。
    /// </summary>
    public TimelineEffectItem ReplaceItem => replaceItem;

    /// <summary>
    /// <see cref="EffectItemChangedAction.ChangeKeyframeAttribute"/>が指定された場合はキーフレームのアイテムが渡されます。
    /// </summary>
    public IKeyContent Keyframe => keyframe;

    public TimelineLayer Layer => layer;

    public ILayerContent LayerVM => layerContext;
}
}
