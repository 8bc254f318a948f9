namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// The user scripts of the show.
    /// </summary>
    public interface IScriptModel
    {
    }
}
