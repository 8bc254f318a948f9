/*
 * Exposes read-only project information to scripts, such as the live preview flag.
 */
namespace Scripting
{
    public interface IProjectInformation : IRuntimeContentObject
    {
    	bool IsLivePreviewEnabled { get; }
    }
}
