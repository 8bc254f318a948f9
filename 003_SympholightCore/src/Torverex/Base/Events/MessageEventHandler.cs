namespace Torverex.Base.Events
{
    /// <summary>
    /// Handles an event that carries a message.
    /// </summary>
    public delegate void MessageEventHandler(object sender, MessageEventAgrs e);
}
