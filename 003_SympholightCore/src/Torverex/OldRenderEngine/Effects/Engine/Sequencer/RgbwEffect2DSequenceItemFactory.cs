// Stand-in for the product's renderer (Torverex.OldRenderEngine): the factory makes runtime
// objects that hold the effect's property values; the effect maths and buffers are not rebuilt.
using System.Threading.Tasks;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Utils;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Torverex.Scripting.Compatibility;

namespace Torverex.OldRenderEngine.Effects.Engine.Sequencer
{
    /// <summary>
    /// Makes the runtime objects of sequence items playing 2D rgbw effects.
    /// </summary>
    public sealed class RgbwEffect2DSequenceItemFactory : PlainContentObjectFactory
    {
        public RgbwEffect2DSequenceItemFactory(TaskScheduler pool, IValueBufferManager<RgbwColor> bufferManager, bool extendedMultiThreading, int minimumRenderedFunctionsPerCore, int maximumRenderedFunctionsPerCore)
            : base(ChannelGroupEffectSequenceItem.RgbwType2D)
        {
        }
    }
}
