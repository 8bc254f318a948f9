namespace Torverex.Contracts.Internal.Common
{
    /// <summary>
    /// A connection to a service (the data store, the publish-subscribe service) opened or is
    /// closing.
    /// </summary>
    public class ConnectionEventArgs : System.EventArgs
    {
    }
}
