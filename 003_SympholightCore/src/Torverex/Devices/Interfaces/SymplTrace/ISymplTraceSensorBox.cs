using System;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.SymplTrace;

namespace Torverex.Devices.Interfaces.SymplTrace
{
    /// <summary>
    /// A live SymplTrace sensor box: it sends its sensor values as they change.
    /// </summary>
    public interface ISymplTraceSensorBox : ILiveDevice
    {
        event EventHandler<ValueEventArgs<SymplTraceSensorData>> SensorDataTransmitted;

        /// <summary>
        /// Sends every current sensor value once more (through SensorDataTransmitted).
        /// </summary>
        void UpdateAllSensorData();
    }
}
