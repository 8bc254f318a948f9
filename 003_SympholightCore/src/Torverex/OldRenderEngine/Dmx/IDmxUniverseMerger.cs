// Stand-in for the product's renderer (Torverex.OldRenderEngine): merges the DMX universes that
// several sources (the show's output, the testing tool) hold for one frame.
using System.Collections.Generic;

namespace Torverex.OldRenderEngine.Dmx
{
    /// <summary>
    /// Merges the DMX universes of the renderer's sources into the frame sent to the outputs.
    /// </summary>
    public interface IDmxUniverseMerger
    {
        /// <summary>
        /// Sets what <paramref name="source"/> holds (universe number to slot values); an empty
        /// set takes the source out.
        /// </summary>
        void SetSource(object source, IReadOnlyDictionary<int, byte[]> universes);

        /// <summary>
        /// Merges the sources, highest value per slot, and hands the frame on.
        /// </summary>
        IReadOnlyDictionary<int, byte[]> Merge(long timestamp);
    }
}
