namespace Torverex.Base.Events
{
    /// <summary>
    /// Handles an event that carries a value.
    /// </summary>
    public delegate void DataEventHandler<T>(object sender, DataEventArgs<T> e);
}
