// Stand-in for the product's renderer (Torverex.OldRenderEngine): the interface of a runtime
// effect that renders its values at target positions of type TPosition. The stand-in's runtime
// objects do not render, so no object of the tree implements it.
using Torverex.Contracts.Internal.Utils;

namespace Torverex.OldRenderEngine.Effects.Engine
{
    public interface IRenderEffect<TPosition, TValue> : IEffect
    {
        IValueBuffer<TValue> Render(long time, long duration, int startIndex, int count);
    }
}
