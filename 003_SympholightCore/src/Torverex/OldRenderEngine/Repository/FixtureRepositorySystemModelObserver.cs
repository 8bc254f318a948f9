// Stand-in for the product's renderer (Torverex.OldRenderEngine): the new engine's fixtures
// repository, fed from the system model while active; it only keeps the device ids, the new
// engine itself is not part of this tree.
using Torverex.Devices.Contracts.Internal.Configuration;

namespace Torverex.OldRenderEngine.Repository
{
    /// <summary>
    /// Follows the devices of the system model into the new engine's fixtures repository.
    /// </summary>
    public sealed class FixtureRepositorySystemModelObserver : SystemModelRepositoryObserver
    {
        public FixtureRepositorySystemModelObserver(ISystemModel systemModel)
            : base(systemModel)
        {
        }
    }
}
