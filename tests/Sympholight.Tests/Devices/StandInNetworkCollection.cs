using Xunit;

namespace Sympholight.Tests.Devices
{
    /// <summary>
    /// The tests with a stand-in network run one after the other: they use the same addresses.
    /// </summary>
    [CollectionDefinition(nameof(StandInNetwork))]
    public class StandInNetworkCollection
    {
    }
}
