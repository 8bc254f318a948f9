/*
 * Wraps one CooperationDevice for scheduling, tracking its performance index and a count of
 * calculate blocks assigned to it. The index is copied at construction and then followed through
 * the device's PerformanceIndexChanged event. Each new index switches DeviceDisabled within a
 * hysteresis band and raises DeviceLoadTooHighEvent or DeviceLoadOkEvent, carrying the wrapped
 * device in CooperationDeviceEventArgs.
 */
using System;
using SympholightCore.Cooperation.Model;

namespace SympholightCore.Workflow.Engine
{
    public class StaticWorkflowScheduleDevice : IDisposable
    {
    	private readonly CooperationDevice _cooperationDevice;

        private bool _deviceDisabled;
        private uint _calculateBlockCount;
        private uint _performanceIndex;
        private readonly Guid _id;

        public StaticWorkflowScheduleDevice(CooperationDevice device)
        {
            this._cooperationDevice = device;
            _id = device.Guid;
            PerformanceIndex = device.PerformanceIndex;
            device.PerformanceIndexChanged += DevicePerformanceIndexChanged;
            // A new wrapper starts enabled whatever its initial index is.
            DeviceDisabled = false;
        }

        public void Dispose()
        {
            _cooperationDevice.PerformanceIndexChanged -= DevicePerformanceIndexChanged;
            // After disposal the wrapper reports index 0 and a block count of Int32.MaxValue, so
            // both selection properties of the helper rank it last.
            PerformanceIndex = 0;
            CalculateBlockCount = Int32.MaxValue;
        }

        public bool DeviceDisabled
        {
            get { return _deviceDisabled; }
            private set { _deviceDisabled = value; }
        }

        public uint CalculateBlockCount
        {
            get { return _calculateBlockCount; }
            set { _calculateBlockCount = value; }
        }

        public uint PerformanceIndex
        {
            get { return _performanceIndex; }
            private set { _performanceIndex = value; }
        }

        public Guid Id
        {
            get { return _id; }
        }

        public event EventHandler DeviceLoadOkEvent;
        public event EventHandler DeviceLoadTooHighEvent;

        private void DevicePerformanceIndexChanged(object sender, Torverex.Contracts.Internal.Common.ValueEventArgs<uint> e)
        {
            if (!e.Value.Equals(PerformanceIndex))
            {
                PerformanceIndex = e.Value;
                // The device is disabled below 150 and enabled again only above 250, so an index
                // in between keeps the current state. For example, 140 disables it, a later 200
                // leaves it disabled, and 260 enables it. Each new value below 150 raises
                // DeviceLoadTooHighEvent again, even when the device is already disabled.
                if (PerformanceIndex < 150)
                {
                    DeviceDisabled = true;
                    if(DeviceLoadTooHighEvent != null)
                        DeviceLoadTooHighEvent(this, new CooperationDeviceEventArgs(_cooperationDevice));
                }
                // tolerance to reactivate device
                // to prevent flapping
                if (DeviceDisabled && PerformanceIndex > 250)
                {
                    DeviceDisabled = false;
                    if (DeviceLoadOkEvent != null) 
                        DeviceLoadOkEvent(this, new CooperationDeviceEventArgs(_cooperationDevice));
                }
            }
        }
    }
}
