using Torverex.Content.Model;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.View;
using Sympholight.Timeline.ViewModel;

namespace Sympholight.Timeline.Control.TimelineVM
{
    /// <summary>
    /// The view model of one timeline item: joins the layout item (the model) to the effect item
    /// the timeline shows. While an effect item is attached, times are read from and written to
    /// it, so they follow what the user moved in the view; before that they come from the model.
    /// </summary>
    public class ItemVM : NotifyChangeBase, IItemContent
    {
        private long start;
        private long length;
        private long offset;

        public ItemVM(TimelineLayoutItem itemModel)
        {
            ItemModel = itemModel;
            start = itemModel.Start;
            length = itemModel.Length;
            offset = itemModel.Offset;
        }

        public TimelineLayoutItem ItemModel { get; }

        public DesignTimeContentObject Content => ItemModel.Content;

        public string Caption => Content?.GetPropertyValue<string, string>(BaseContentClass.PropertyDisplayName);

        public TimelineEffectItem EffectItem { get; set; }

        /// <summary>
        /// The view models of the item's fade-in and fade-out regions, as the view builder made them.
        /// </summary>
        internal TimeLineEditor.FadeRegion FadeInVM { get; set; }

        internal TimeLineEditor.FadeRegion FadeOutVM { get; set; }

        public long Start
        {
            get => EffectItem?.Start ?? start;
            set
            {
                start = value;
                if (EffectItem != null)
                {
                    EffectItem.Start = value;
                }
                OnPropertyChanged();
            }
        }

        public long Length
        {
            get => EffectItem?.Length ?? length;
            set
            {
                length = value;
                if (EffectItem != null)
                {
                    EffectItem.Length = value;
                }
                OnPropertyChanged();
            }
        }

        public long Offset
        {
            get => EffectItem?.Offset ?? offset;
            set
            {
                offset = value;
                if (EffectItem != null)
                {
                    EffectItem.Offset = value;
                }
                OnPropertyChanged();
            }
        }

        public long End => Start + Length;

        /// <summary>
        /// An item cannot be made shorter than the end of the last item on its own tracks.
        /// </summary>
        public long MinimumSize
        {
            get
            {
                long minimum = 0;
                foreach (var track in ItemModel.Children)
                {
                    foreach (var child in track.Children)
                    {
                        if (child is TimelineLayoutItem item && item.Start + item.Length > minimum)
                        {
                            minimum = item.Start + item.Length;
                        }
                    }
                }
                return minimum;
            }
        }

        public IItemContent PrevItem => (EffectItem?.PrevItem as TimelineEffectItem)?.Context;

        public IItemContent NextItem => (EffectItem?.NextItem as TimelineEffectItem)?.Context;

        /// <summary>
        /// Adds up the starts of the items this item is nested in (below the sequence) and gives
        /// the outermost of them, so an effect inside a layered effect plays at its place there;
        /// an item directly in the sequence gives 0 and no parent effect.
        /// </summary>
        public long GetRecursiveParentEffectInfos(out DesignTimeContentObject parentEffect)
        {
            long position = 0;
            parentEffect = null;
            var parent = ItemModel.Parent?.Parent as TimelineLayoutItem;
            while (parent?.Parent != null)
            {
                position += parent.Start;
                parentEffect = parent.Content;
                parent = parent.Parent.Parent as TimelineLayoutItem;
            }
            return position;
        }
    }
}
