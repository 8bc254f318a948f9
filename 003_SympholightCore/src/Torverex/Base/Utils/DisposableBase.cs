namespace Torverex.Base.Utils
{
    /// <summary>
    /// Base of classes that hold resources to be released; each derived class releases its own in
    /// its Dispose.
    /// </summary>
    public abstract class DisposableBase
    {
    }
}
