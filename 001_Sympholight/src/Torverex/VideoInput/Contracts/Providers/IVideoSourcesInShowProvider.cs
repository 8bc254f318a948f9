using System.Collections.Generic;
using Torverex.VideoInput.Contracts.SourcesManagement;

namespace Torverex.VideoInput.Contracts.Providers
{
    /// <summary>
    /// Gives the live video sources the show uses: what a video effect can be set to in the
    /// property inspector, and the first of them for a newly dropped live video effect.
    /// </summary>
    public interface IVideoSourcesInShowProvider
    {
        IEnumerable<IVideoSourceDescriptor> GetVideoSourcesInShow();
    }
}
