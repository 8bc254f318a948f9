/*
 * Enumerates the kinds of change reported for a timeline effect item; none of its members has an
 * explicit value, so each takes its declaration position.
 */
using Sympholight.Timeline.Control;

namespace Sympholight.Timeline
{
    /// <summary>
    /// <see cref="TimelineEffectItem"/> has changed.
    /// </summary>
    public enum EffectItemChangedAction
    {
        /// <summary>
        /// AddItem is 0 and the values count up to UpdateReqiredClips at 31, so inserting or
        /// reordering members renumbers any stored value.
        /// </summary>
        AddItem,
        AddItemAbove,
        AddItemBelow,
        RemoveItem,
        ReplaceItem,
        MoveItem,
        MoveNewItem,
        SelectItem,
        DropItem,
        DoubleClick,
        AnchorItemLeft,
        AnchorItemRight,
        RemoveAnchors,
        Add,
        Remove,
        Move,
        Deleted,
        Select,
        StartEdit,
        Release,
        ShowEffect,
        SqueezeIn,
        MoveUpSwitch,
        MoveDownSwitch,
        AnchorLeft,
        AnchorRight,
        PositionChanged,
        PositionOrLengthChanged,
        KeyChanged,
        ChangeKeyframeAttribute,
        ReplaceEffect,
        UpdateReqiredClips
    }
}
