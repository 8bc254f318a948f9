using System.Collections.Generic;
using Torverex.VideoInput.Contracts.SourcesManagement;

namespace Torverex.VideoInput.Contracts.Providers
{
    /// <summary>
    /// Gives the live video sources a video effect can show: the capture devices of this machine.
    /// </summary>
    public interface IVideoSourceDescriptorProvider
    {
        IReadOnlyList<IVideoSourceDescriptor> GetVideoSources();
    }
}
