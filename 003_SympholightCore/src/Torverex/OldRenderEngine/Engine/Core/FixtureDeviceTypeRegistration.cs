// Stand-in for the product's renderer (Torverex.OldRenderEngine): the renderer registers the
// fixture types of its native fixture libraries (the merged .las library) with the system model.
// Those libraries and their reader are not part of this tree, so no fixture type is registered.
using Torverex.Contracts.Internal.Engine;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.OldRenderEngine.Engine.Core
{
    [SingletonService(typeof(IFixtureDeviceTypeRegistration))]
    public sealed class FixtureDeviceTypeRegistration : IFixtureDeviceTypeRegistration
    {
        public void RegisterFixtureDeviceTypes(bool allFixtureTypes)
        {
        }
    }
}
