// Stand-in for the product's renderer (Torverex.OldRenderEngine): the interface of a runtime
// effect that is prepared for a render time. The stand-in's runtime objects do not render, so no
// object of the tree implements it.
namespace Torverex.OldRenderEngine.Effects.Engine
{
    public interface IEffect
    {
        void Prepare(long time, long duration);
    }
}
