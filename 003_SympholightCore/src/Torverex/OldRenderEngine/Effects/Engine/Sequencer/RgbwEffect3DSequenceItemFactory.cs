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
    /// Makes the runtime objects of sequence items playing 3D rgbw effects.
    /// </summary>
    public sealed class RgbwEffect3DSequenceItemFactory : PlainContentObjectFactory
    {
        public RgbwEffect3DSequenceItemFactory(TaskScheduler pool, IValueBufferManager<RgbwColor> bufferManager, bool extendedMultiThreading, int minimumRenderedFunctionsPerCore, int maximumRenderedFunctionsPerCore)
            : base(ChannelGroupEffectSequenceItem.RgbwType3D)
        {
        }
    }
}
