// Stand-in for the product's renderer (Torverex.OldRenderEngine): the new engine's controllers,
// kept in memory.
namespace Torverex.OldRenderEngine.Repository
{
    public sealed class ControllerRepository : Repository<Torverex.Contracts.Controller>
    {
    }
}
