// Stand-in for the product's renderer (Torverex.OldRenderEngine): the interface of a runtime
// effect whose values depend on the size of the rendered area and the positions rendered. The
// stand-in's runtime objects do not render, so no object of the tree implements it.
namespace Torverex.OldRenderEngine.Effects.Engine
{
    public interface IPositionDependentEffect<TPosition>
    {
        void UpdateSize(TPosition size);

        void UpdateTargetPositions(TPosition[] positions);
    }
}
