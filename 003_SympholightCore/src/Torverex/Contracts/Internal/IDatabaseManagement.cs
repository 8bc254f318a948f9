using System;
using Torverex.Contracts.Internal.Common;

namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// Runs the new engine's database service.
    /// </summary>
    public interface IDatabaseManagement
    {
        event EventHandler<ValueEventArgs<ServiceStatus>> ServiceStatusChanged;

        bool StartDatabase();

        bool StopDatabase();
    }
}
