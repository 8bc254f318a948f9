using System.Collections.Generic;
using Torverex.VideoInput.Contracts.Providers;
using Torverex.VideoInput.Contracts.SourcesManagement;

namespace Torverex.VideoInput
{
    /// <summary>
    /// The live video sources a video effect of the show can be set to: the capture devices the
    /// core's video input lists.
    /// </summary>
    public sealed class VideoSourcesInShowProvider : IVideoSourcesInShowProvider
    {
        private readonly IVideoSourceDescriptorProvider _descriptorProvider;

        public VideoSourcesInShowProvider(IVideoSourceDescriptorProvider descriptorProvider)
        {
            _descriptorProvider = descriptorProvider;
        }

        public IEnumerable<IVideoSourceDescriptor> GetVideoSourcesInShow()
        {
            return _descriptorProvider.GetVideoSources();
        }
    }
}
