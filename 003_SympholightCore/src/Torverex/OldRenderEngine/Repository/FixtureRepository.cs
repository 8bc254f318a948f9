// Stand-in for the product's renderer (Torverex.OldRenderEngine): the new engine's fixtures,
// kept in memory.
namespace Torverex.OldRenderEngine.Repository
{
    public sealed class FixtureRepository : Repository<Torverex.Contracts.Fixture>
    {
    }
}
