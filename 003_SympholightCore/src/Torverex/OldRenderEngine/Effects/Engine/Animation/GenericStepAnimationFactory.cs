// Stand-in for the product's renderer (Torverex.OldRenderEngine): the animation's runtime
// object; playing the key frames is not rebuilt.
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.OldRenderEngine.Sequencer.Engine;

namespace Torverex.OldRenderEngine.Effects.Engine.Animation
{
    /// <summary>
    /// Makes the runtime objects of step animations of values of <typeparamref name="T"/>.
    /// </summary>
    public sealed class GenericStepAnimationFactory<T> : PlainContentObjectFactory
    {
        public GenericStepAnimationFactory(ContentObjectType type)
            : base(type)
        {
        }
    }
}
