namespace Torverex.VideoInput.Contracts
{
    /// <summary>
    /// The kinds of interfaces a live video source can be reached through.
    /// </summary>
    public interface IVideoSourceInterfaceTypes
    {
    }
}
