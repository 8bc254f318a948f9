/*
 * Forwards each string that reaches the block's command input port to the target device's live
 * alert interface as a timed alert. When no interface is available, the arrival time is kept as a
 * pending mark. When the target id, target validity or live device changes, the interface is
 * fetched again and the port's current value is replayed, with the alert shortened by the time
 * already waited. RunInternal, the three change handlers and HandleCommand share that mark and the
 * cached interface.
 */
using Torverex.Content.SimpleTypes;
using Torverex.Contracts.Internal.Data;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.TiUsb.Management;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base.Utils;
using System;
using System.Collections.Generic;

namespace SympholightCore.Workflow.Model
{
    internal sealed class RawCommandLatencyBlockModel : DeviceBlockModel
    {
        #region Fields
        /// <summary>
        /// Alert timeout in seconds, bound to the OutputAlertTimeout descriptor; HandleCommand
        /// scales it to milliseconds.
        /// </summary>
        private readonly RuntimeBlockProperty<double> m_timeout;
        private ILiveLceInterface<string> liveLceInterface;
        /// <summary>
        /// Millisecond time at which a command arrived while no interface was cached; zero means
        /// nothing is waiting to be replayed.
        /// </summary>
        private long m_leTimeInMS;
        #endregion

        #region Constructors/Destructors
        public RawCommandLatencyBlockModel(RuntimeWorkflowModel parentWorkflow, INotifyInitialized parentNotify,
            IDevicesManager devicesManager, FunctionalInterfaceProvider iFnProvider, Guid fullId, object id,
            WorkflowScheduleModes innerRefresh, Guid innerRefreshModeId, Guid outerRefreshModeId)
            : base(parentWorkflow, parentNotify, BlockTypes.RawCommandLatency, devicesManager, iFnProvider,
                fullId, id, innerRefresh, innerRefreshModeId, outerRefreshModeId)
        {
            m_timeout = new RuntimeBlockProperty<double>(RawCommandLatencyBlockDescriptors.OutputAlertTimeout);
        }

        #endregion

        #region Methods (Overriden)

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator,
            out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            // Only the command input triggers work; any other initiator still reports the run as
            // done by returning true.
            if (ReferenceEquals(initiatorDescriptor, RawCommandLatencyBlockDescriptors.InputCmDin))
            {
                var port = (RuntimeDataPort<string>)initiator;
                this.HandleCommand(port.CurrentValue);
                
            }
            return true;
        }
        #endregion

        #region Protected Methods(override)
        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            base.OnTargetIdChanged(newTargetId, oldTargetId);
            FetchLiveLceInterface();
            // A non-zero mark means a command was held back, so the value still on the input port
            // is sent now to the new target.
            if (m_leTimeInMS != 0)
            {
                var port = GetPort<string, string>(RawCommandLatencyBlockDescriptors.InputCmDin);
                this.HandleCommand(port.CurrentValue);
            }
        }

        protected override void OnIsTargetValidChanged(bool isTargetValid)
        {
            base.OnIsTargetValidChanged(isTargetValid);

            if (isTargetValid)
            {
                FetchLiveLceInterface();
                if (m_leTimeInMS != 0)
                {
                    var port = GetPort<string, string>(RawCommandLatencyBlockDescriptors.InputCmDin);
                    this.HandleCommand(port.CurrentValue);
                }
            }
        }

        protected override void OnDeviceLocatorLiveDeviceChanged(ILiveDevice oldDevice, ILiveDevice newDevice)
        {
            base.OnDeviceLocatorLiveDeviceChanged(oldDevice, newDevice);
            FetchLiveLceInterface();
            if (m_leTimeInMS != 0)
            {
                var port = GetPort<string, string>(RawCommandLatencyBlockDescriptors.InputCmDin);
                this.HandleCommand(port.CurrentValue);
            }
        }
        #endregion
        #region Private Methods
        void HandleCommand(string cmDin)
        {
            // Read before the null check so that the pending mark records when the command
            // arrived, not when it is later replayed.
            var currentTimeInMS = TimeUtils.MicrosToMilliSeconds(HighResolutionCounter.Microseconds);
            if (liveLceInterface is null)
            {
                m_leTimeInMS = currentTimeInMS;
                return;
            }
            var limit = (int)(m_timeout.Value * 1000); // Factor for seconds to milliseconds
            // Example: a timeout of 5.0 gives a limit of 5000. A command held at 10,000 ms and
            // replayed at 12,300 ms gets 5000 − 2300 = 2700 ms. One replayed at 16,000 ms gives
            // −1000 and is not shown.
            var leAlertTime = limit;
            // Zero means no command is pending, so the alert is shown for the full limit; a pending
            // one is shown for what remains of the limit since it arrived.
            if (m_leTimeInMS > 0)
                leAlertTime = limit - (int)(currentTimeInMS - m_leTimeInMS);
            // Alerts older than the limit are dropped, but the pending mark is cleared either way.
            if (leAlertTime >= 0)
                liveLceInterface.DisplayAlert(cmDin, leAlertTime); 
            m_leTimeInMS = 0;
        }
        void FetchLiveLceInterface()
        {
            // The live device is cast directly, so one that does not implement
            // ILiveLceInterface<string> throws InvalidCastException. With no locator or no device,
            // the cached interface is cleared and later commands are held.
            if ((DeviceLocator?.LiveDevice) != null)
                liveLceInterface = (ILiveLceInterface<string>)DeviceLocator.LiveDevice;
            else
                liveLceInterface = null;
        }
        #endregion
    }
}
