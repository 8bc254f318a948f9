using System;
using Torverex.Contracts.Internal.Common;

namespace Torverex.Contracts.Internal.PublishSubscribe
{
    /// <summary>
    /// The connection to the new engine's publish-subscribe service.
    /// </summary>
    public interface IPublishSubscribeConnector
    {
        event EventHandler<ConnectionEventArgs> PublishSubscribeServiceConnected;

        event EventHandler<ConnectionEventArgs> PublishSubscribeServiceDisconnecting;

        bool Connect();

        void Close();
    }
}
