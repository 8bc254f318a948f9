using System;
using Torverex.Contracts.Internal.Common;

namespace Torverex.Contracts.Internal.KeyValueStore
{
    /// <summary>
    /// The connection to the new engine's data store.
    /// </summary>
    public interface IDataStoreConnector
    {
        event EventHandler<ConnectionEventArgs> DataStoreConnected;

        event EventHandler<ConnectionEventArgs> DataStoreDisconnecting;

        bool Connect();

        void Close();
    }
}
