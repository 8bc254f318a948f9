// Stand-in for the product's renderer (Torverex.OldRenderEngine): the new engine's layouts,
// kept in memory.
namespace Torverex.OldRenderEngine.Repository
{
    public sealed class LayoutRepository : Repository<Torverex.Devices.Arrangement.Layout>
    {
    }
}
