/*
 * The kinds of change to a timeline effect item, from adding, moving and anchoring to selecting
 * and double-clicking, and the handler delegate that reports them.
 */
using Sympholight.Timeline.ViewModel;

namespace Sympholight.Timeline.View
{
    public enum EffectItemChangedAction
    {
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
    }

    public delegate void EffectItemChangedEventHandler(object sender, EffectItemChangedEventArgs args);
}
