// Stand-in for the product's renderer (Torverex.OldRenderEngine): the animation's runtime
// object; playing the key frames is not rebuilt.
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.OldRenderEngine.Sequencer.Engine;

namespace Torverex.OldRenderEngine.Effects.Engine.Animation
{
    /// <summary>
    /// Makes the runtime objects of linear animations of whole numbers.
    /// </summary>
    public sealed class LinearIntegerAnimationFactory : PlainContentObjectFactory
    {
        public static readonly LinearIntegerAnimationFactory Instance = new LinearIntegerAnimationFactory();

        private LinearIntegerAnimationFactory()
            : base(KeyFrameAnimationTypes.IntLinearAnimation)
        {
        }
    }
}
