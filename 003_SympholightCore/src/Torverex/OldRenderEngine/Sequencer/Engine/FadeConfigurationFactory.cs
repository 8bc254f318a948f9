// Stand-in for the product's renderer (Torverex.OldRenderEngine).
using Torverex.Content.Model;

namespace Torverex.OldRenderEngine.Sequencer.Engine
{
    /// <summary>
    /// Makes the runtime objects of fade configurations.
    /// </summary>
    public sealed class FadeConfigurationFactory : PlainContentObjectFactory
    {
        public FadeConfigurationFactory()
            : base(FadeConfiguration.Type)
        {
        }
    }
}
