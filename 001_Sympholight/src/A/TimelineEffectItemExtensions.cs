/*
 * Copies the caption of an item's view model onto the timeline effect item, and leaves the caption
 * unchanged when the item's context is not an ItemVM.
 */
using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Timeline.View;

namespace A
{
    internal static class TimelineEffectItemExtensions
    {
        public static void UpdateCaption(this TimelineEffectItem tei)
        {
            if (tei.Context is ItemVM meinItemVM)
            {
                tei.Caption = meinItemVM.Caption;
            }
        }
    }
}
