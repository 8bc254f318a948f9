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
    /// Makes the runtime objects of sequence items playing 2D intensity effects.
    /// </summary>
    public sealed class IntensityEffect2DSequenceItemFactory : PlainContentObjectFactory
    {
        public IntensityEffect2DSequenceItemFactory(TaskScheduler pool, IValueBufferManager<HdrIntensity> bufferManager, bool extendedMultiThreading, int minimumRenderedFunctionsPerCore, int maximumRenderedFunctionsPerCore)
            : base(ChannelGroupEffectSequenceItem.IntensityType2D)
        {
        }
    }
}
