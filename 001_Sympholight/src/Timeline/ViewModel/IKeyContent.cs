using Torverex.Content.Model;
using Sympholight.Timeline.View;

namespace Sympholight.Timeline.ViewModel
{
    public interface IKeyContent
    {
        /// <summary>
        /// The View used to hold the data accociated with the KeyFrame collection.
        /// </summary>
        Sympholight.Timeline.View.AnimationKey Key
        {
            get;
            set;
        }

        /// <summary>
        /// The index can only be written through this interface; no getter matches SetIndex.
        /// </summary>
        void SetIndex(int index);
    }
}
