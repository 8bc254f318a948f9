namespace Torverex.VideoInput.Contracts.SourcesManagement
{
    /// <summary>
    /// A live video source that a video effect can show.
    /// </summary>
    public interface IVideoSourceDescriptor
    {
    }
}
