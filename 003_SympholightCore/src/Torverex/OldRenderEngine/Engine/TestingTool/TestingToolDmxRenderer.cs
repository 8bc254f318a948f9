// Stand-in for the product's renderer (Torverex.OldRenderEngine): the DMX source of the testing
// tool (channels set by hand), merged over the show's output.
using Torverex.OldRenderEngine.Dmx;

namespace Torverex.OldRenderEngine.Engine.TestingTool
{
    /// <summary>
    /// The slots the testing tool sets by hand, as a source of the universe merger of its own.
    /// </summary>
    public class TestingToolDmxRenderer : DmxRenderer
    {
        public TestingToolDmxRenderer(IDmxUniverseMerger merger)
            : base(merger)
        {
        }

        /// <summary>
        /// True while the testing tool drives channels.
        /// </summary>
        public bool IsActive { get; set; }
    }
}
