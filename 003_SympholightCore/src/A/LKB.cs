namespace A
{
    using System.Collections.Generic;

    using Torverex.Base.Utils;
    using Torverex.Contracts;
    using Torverex.Contracts.Internal.Devices.TiUsb;
    using Torverex.Devices.DeviceManagement;
    using Torverex.Devices.Interfaces;
    using Torverex.Devices.Interfaces.Protocols.TiUsb.Management;

    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Model.Descriptors;

    /// <summary>
    /// Provides the runtime implementation of the SetLCEDisplayAlert BlockType.
    /// </summary>
    internal sealed class LKB : FFB
    {
        /// <summary>
        /// Contains the number of seconds that the alert should appear for.
        /// </summary>
        private readonly RuntimeBlockProperty<double> displayDuration;
        
        /// <summary>
        /// Contains a reference to the LiveLceInterface that will 
        /// receive display alert requests.
        /// </summary>
        private LiveLceInterface device;

        /// <summary>
        /// Time in milliseconds when the DataPort (for alert string) received a new value.
        /// </summary>
        private long newValueTimeMillis;

        /// <summary>
        /// Called when the block should perform the operation for which it is intended.
        /// </summary>
        /// <param name="initiator">A reference to the object that triggered execution.</param>
        /// <param name="initiatorDescriptor">A descriptor that identifies the type of object that triggered execution.</param>
        /// <param name="remoteInitiator">A port that is related to the object that triggered execution.</param>
        /// <returns>True if the block was successfully run, false otherwise.</returns>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            if (initiatorDescriptor == (object)ZXB.aug)
            {
                RuntimeDataPort<string> data = (RuntimeDataPort<string>)initiator;
                ShowAlert(data.CurrentValue);
            }
            return true;
        }

        /// <summary>
        /// Called when the target id has changed.
        /// </summary>
        /// <param name="newTargetId">The value requested.</param>
        /// <param name="oldTargetId">The value that is being replaced.</param>
        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            base.OnTargetIdChanged(newTargetId, oldTargetId);
            UpdateDevice();
            // A nonzero timestamp means an alert arrived while no display was attached. It is
            // replayed once a device becomes available.
            if (newValueTimeMillis != 0)
            {
                RuntimeDataPort<string> data = GetPort<string, string>((DataPortDescriptor<string, string>)ZXB.aug);
                ShowAlert(data.CurrentValue);
            }
        }
        /// <summary>
        /// Called when this instance is or is not targeting a device of the appropriate type.
        /// </summary>
        /// <param name="isTargetValid">A value indicating whether this instance is valid.</param>
        protected override void OnIsTargetValidChanged(bool isTargetValid)
        {
            base.OnIsTargetValidChanged(isTargetValid);
            if (isTargetValid)
            {
                UpdateDevice();
                if (newValueTimeMillis != 0)
                {
                    RuntimeDataPort<string> data = GetPort<string, string>((DataPortDescriptor<string, string>)ZXB.aug);
                    ShowAlert(data.CurrentValue);
                }
            }
        }

        /// <summary>
        /// Triggered when the current target for this block has changed.
        /// </summary>
        /// <param name="newLiveDevice">The new accessor that represents the current target.</param>
        /// <param name="oldLiveDevice">The accessor that represented the old target.</param>
        protected override void HandleLiveDeviceChanged(ILiveDevice newLiveDevice, ILiveDevice oldLiveDevice)
        {
            base.HandleLiveDeviceChanged(newLiveDevice, oldLiveDevice);
            UpdateDevice();
            if (newValueTimeMillis != 0)
            {
                RuntimeDataPort<string> data = GetPort<string, string>((DataPortDescriptor<string, string>)ZXB.aug);
                ShowAlert(data.CurrentValue);
            }
        }

        /// <summary>
        /// Called when the display alert string is available to be sent to the LCE display.
        /// </summary>
        /// <param name="alertString">The content to display.</param>
        private void ShowAlert(string alertString)
        {
            var processTimeMicros = HighResolutionCounter.MicrosValue;
            long processTimeMillis = HighResolutionCounter.MicrosToMilliSeconds(processTimeMicros);
            if (device != null)
            {
                // The duration property is in seconds; for example 2.5 gives 2500 ms.
                int timeInMilliseconds = (int)(displayDuration.Value * 1000.0);
                int elapsedTime = 0;
                // For a replayed alert the value passed on is the time remaining of the configured
                // duration since the alert arrived. An alert older than the duration is dropped.
                if (newValueTimeMillis > 0)
                {
                    elapsedTime = (int)(processTimeMillis - newValueTimeMillis);
                }
                if (elapsedTime <= timeInMilliseconds)
                {
                    device.DisplayAlert(alertString, timeInMilliseconds - elapsedTime);
                }

                // Cleared after any attempt, so a pending alert is replayed at most once.
                newValueTimeMillis = 0;
            }
            else
            {
                // No display is attached, so the arrival time is recorded so the alert can be
                // replayed once a device is attached.
                newValueTimeMillis = processTimeMillis;
            }
        }

        /// <summary>
        /// Called when the current target for this block has changed.
        /// </summary>
        private void UpdateDevice()
        {
            if (this.GetInterface()?.LiveDevice != null)
            {
                // This cast assumes the target device is a LiveLceInterface; any other live device
                // type throws here.
                this.device = (LiveLceInterface)this.GetInterface().LiveDevice;
                return;
            }
            this.device = null;
        }
    }
}
