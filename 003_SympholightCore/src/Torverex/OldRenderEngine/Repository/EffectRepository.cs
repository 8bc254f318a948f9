// Stand-in for the product's renderer (Torverex.OldRenderEngine): the new engine's blended effects,
// kept in memory.
namespace Torverex.OldRenderEngine.Repository
{
    public sealed class EffectRepository : Repository<Torverex.Contracts.BlendedEffect>
    {
    }
}
