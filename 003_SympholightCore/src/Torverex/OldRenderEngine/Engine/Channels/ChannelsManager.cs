// Stand-in for the product's renderer (Torverex.OldRenderEngine): the channels of one kind of
// device function that a render pipeline mixes its output into; the stand-in mixes nothing and
// holds no channels.
namespace Torverex.OldRenderEngine.Engine.Channels
{
    /// <summary>
    /// The channels of a pipeline for one kind of device function; its values in a frame are kept
    /// under <see cref="Key"/>.
    /// </summary>
    public abstract class ChannelsManager
    {
        protected ChannelsManager()
        {
            Key = new object();
        }

        public object Key { get; }

        /// <summary>
        /// The number of channels; the stand-in holds none.
        /// </summary>
        public int Count
        {
            get { return 0; }
        }
    }
}
