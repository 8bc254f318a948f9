// Stand-in for the product's renderer (Torverex.OldRenderEngine): the factory makes runtime
// objects that hold the effect's property values; the effect maths and buffers are not rebuilt.
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Utils;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Torverex.Scripting.Compatibility;

namespace Torverex.OldRenderEngine.Effects.Engine
{
    /// <summary>
    /// Makes the runtime objects of the post-render step of the rgbw output.
    /// </summary>
    public sealed class PostRenderRgbwEffectFactory : PlainContentObjectFactory
    {
        public PostRenderRgbwEffectFactory()
            : base(Torverex.Content.Model.Sequencer.PostRenderRgbwEffect.Type)
        {
        }
    }
}
