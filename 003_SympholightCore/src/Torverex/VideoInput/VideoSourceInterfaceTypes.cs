using Torverex.Fundamentals.DependencyInjection;
using Torverex.VideoInput.Contracts;

namespace Torverex.VideoInput
{
    /// <summary>
    /// The kinds of interfaces live video sources are reached through: here the capture devices of
    /// this machine.
    /// </summary>
    [SingletonService(typeof(IVideoSourceInterfaceTypes))]
    public sealed class VideoSourceInterfaceTypes : IVideoSourceInterfaceTypes
    {
    }
}
