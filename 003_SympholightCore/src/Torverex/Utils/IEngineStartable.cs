namespace Torverex.Utils
{
    /// <summary>
    /// Something the engine can start, such as a block's event output: starting it sends its event
    /// on. TryStart reports whether the start was taken (false while the workflow is paused or a
    /// receiver refused it).
    /// </summary>
    public interface IEngineStartable
    {
        bool TryStart();
    }
}
