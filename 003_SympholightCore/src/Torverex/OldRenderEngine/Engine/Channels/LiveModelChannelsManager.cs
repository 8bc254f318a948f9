// Stand-in for the product's renderer (Torverex.OldRenderEngine): a pipeline's channels of one
// function class as live values of type T; the stand-in holds no channels.
using Torverex.Devices.Contracts.Internal.Configuration;

namespace Torverex.OldRenderEngine.Engine.Channels
{
    /// <summary>
    /// The live channels of one function class in a pipeline.
    /// </summary>
    public class LiveModelChannelsManager<T>
    {
        public LiveModelChannelsManager(IDeviceFunctionClass functionClass)
        {
            FunctionClass = functionClass;
        }

        public IDeviceFunctionClass FunctionClass { get; }

        /// <summary>
        /// The channel of the function, or -1; the stand-in has no channels.
        /// </summary>
        public int GetChannelIndex(IDeviceFunction function)
        {
            return -1;
        }
    }
}
