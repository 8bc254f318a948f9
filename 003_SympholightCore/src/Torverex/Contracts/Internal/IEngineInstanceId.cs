namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// Identifies a render engine of the new engine; its text form names it in messages.
    /// </summary>
    public interface IEngineInstanceId
    {
    }
}
