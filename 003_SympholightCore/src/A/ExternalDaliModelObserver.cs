using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torverex.Base.Persistence;
using Torverex.Devices.Configuration;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.Dali.Model;
using SympholightCore.DaliSL;
using Torverex.OldRenderEngine.Dali;

namespace A
{
    /// <summary>
    /// Model observer.
    /// </summary>
    internal sealed class ExternalDaliModelObserver : ShowTopologyObserver, IModelObserver
    {
        private readonly ExternalDaliManager _daliManager;

        public ExternalDaliModelObserver(SystemModel model, ExternalDaliManager daliManager)
            : base(model)
        {
            this._daliManager = daliManager;
        }

        #region IModelObserver
        /// <summary>
        /// Group-membership updates are suspended during a model change and resumed in
        /// NotifyResynchronizeCompleted.
        /// </summary>
        public void BeforePrepareModelChange()
        {
            _daliManager.DoUpdateMemberInGroups = false;
        }

        public void PrepareModelChange()
        {
            _daliManager.DoUpdateMemberInGroups = false;
        }

        public bool Resynchronize()
        {
            ConnectSymplDaliMasterInterfaces();
            return true;
        }

        public void NotifyResynchronizeCompleted()
        {
            // Group membership is rebuilt only after the updates are turned back on.
            _daliManager.H();
            _daliManager.DoUpdateMemberInGroups = true;
            _daliManager.CreateBallastsMemberOfGroups();
            _daliManager.CheckWaitingForMassInitializingDeviceCounterForZero();
        }

        public bool PrepareSaveToStream()
        {
            return true;
        }

        public void NotifySaveToStreamCompleted()
        {
        }
        #endregion

        #region ModelObserver
        protected override void LoadFromModel(UpdateCallerType callerType)
        {
            switch (callerType)
            {
                case UpdateCallerType.ModelReset:
                case UpdateCallerType.FromStream:
                    // A reset or stream load rebuilds everything from scratch, so membership
                    // updates stay off until resynchronization completes.
                    _daliManager.Clear();
                    _daliManager.DoUpdateMemberInGroups = false;

                    // Create Lines first, so that devices can be added to the engines when they appear
                    foreach (Bus bus in Model.Busses)
                    {
                        if (bus.Type == DaliLineBus.Type)
                        {
                            // Real lines must be reinitialized
                            _daliManager.H(bus, false);
                        }
                    }

                    // Every DALI device is collected, ballasts included; the list is reused below
                    // to place ballasts on their lines.
                    List<ISystemDevice> devices = new List<ISystemDevice>();
                    foreach (ISystemDevice device in Model.Devices)
                    {
                        if (DaliTypes.TypeCollection.Contains(device.Type))
                        {
                            // Get all remaining devices
                            devices.Add(device);
                        }
                    }

                    _daliManager.AddDaliDevices(devices.ToArray()); // This will create all non-ballast devices true, ballasts only a ballast group to take care of lamp time and stuff


                    // When there are unattended system changes (line bus deletion/creation, dali device attachments changes) line and device lists are updated instantly.
                    _daliManager.ResetWaitingForMassInitializingDeviceCounter();

                    // Only ballasts with a valid address on a connected line bus are added here,
                    // and each one increments the waiting counter checked below.
                    foreach (ISystemDevice ball in devices)
                    {
                        // needed for real ballasts identification only, because createdaliballass works after line assignments and update of ExternalBallasts
                        if (DaliBallastType.IsDaliDeviceType(ball.Type))
                        {
                            BusRole role = ball.FindSoleInterface(DaliLineInputBusInterface.Type)?.BusConnection;

                            if (role?.Bus != null)
                            {
                                if (ball.FindSoleInterface(DaliLineInputBusInterface.Type).GetAttributeValue<DaliDeviceAddress>(DaliLineInputBusInterface.AttributeDeviceAddress).IsValid)
                                {
                                    // time is not running on input line. There is always a master, therefore addin will take place here
                                    // and not in updatelinemembers, as when the slaves connect
                                    _daliManager.GetDaliLine(role.Bus.ID).AddDevice(ball);

                                    // increment waiting for device counter, so only after adding are all devices added to the engines
                                    _daliManager.IncWaitingForMassInitializingDeviceCounter();
                                }
                            }
                        }
                    }

                    // The engines are started only after all devices have been added, so none
                    // starts with a partial device list.
                    foreach (var pair in _daliManager.ExternalLines)
                    {
                        // restart sleeping threads as all devices are added now
                        if (pair.Value.LineEngine.ThreadState != Torverex.Dali.Engine.DaliThreadState.Running)
                        {
                            pair.Value.LineEngine.StartEngineThread();
                        }
                    }

                    // When there are unattended system changes (line bus deletion/creation, dali device attachments changes) line and device lists are updated instantly.
                    _daliManager.CheckWaitingForMassInitializingDeviceCounterForZero();
                    // Master interfaces are connected last, once the lines and devices exist.
                    ConnectSymplDaliMasterInterfaces();
                    break;
            }
        }

        protected override void Clear()
        {
            _daliManager.Clear();
        }

        protected override void OnDeviceConnected(BusRole role, BusInterface busInterface)
        {
            // Slave interfaces take the connecting bus's ID as their engine ID and are added to
            // that line.
            if (busInterface.Type == DaliLineBus.SlaveRole.InterfaceType)
            {
                // fix engine ids
                ConnectSlaveInterface(role, busInterface);
            }

            if (busInterface.Type == DaliLineBus.MasterRole.InterfaceType)
            {
                // start sl backward pseudo dali hack
                _daliManager.ConnectInterface(busInterface);
            }
        }

        protected override void OnDeviceDisconnected(BusRole role, BusInterface busInterface)
        {
            if (busInterface.Type == DaliLineBus.MasterRole.InterfaceType)
            {
                // A disconnect with no bus gives no line ID, so the master is left as it is.
                if (role?.Bus != null)
                {
                    _daliManager.DisconnectInterface(busInterface, role.Bus.ID);
                }
            }

            if (busInterface.Type == DaliLineBus.SlaveRole.InterfaceType)
            {
                DisconnectSlaveInterface(role, busInterface);
            }
        }

        protected override void OnBusCreated(Bus bus)
        {
            if (bus.Type == DaliLineBus.Type)
            {
                _daliManager.H(bus, true);
            }
        }

        protected override void OnBusDeleted(Bus bus)
        {
            if (bus.Type == DaliLineBus.Type)
            {
                _daliManager.H(bus.ID);
            }
        }

        protected override void OnAttributeChanging(AttributeAccessorBase attribute)
        {
            if (attribute.Descriptor is DaliDeviceAddressAttributeDescriptor)
            {
                // before change
                RemoveDeviceFromLine((DaliDeviceAddress)attribute.GetValue());
            }
        }

        protected override void OnAttributeChanged(AttributeAccessorBase attribute)
        {
            if (attribute.Descriptor is DaliDeviceAddressAttributeDescriptor)
            {
                BusInterface changedInterface = attribute.Owner as BusInterface;
                SystemDevice owner = changedInterface?.Device;
                // The engine removes the device and then adds it back under the new address.
                if (owner != null)
                {
                    //after the change of a dali device address the external engine needs device removal and device readdin				
                    _daliManager.H(owner.ID, (DaliDeviceAddress)attribute.GetValue());
                    _daliManager.H(owner, attribute);
                }
            }

            SystemDevice device = attribute.Owner as SystemDevice;
            if (device != null)
            {
                if (DaliTypes.TypeCollection.Contains(device.Type))
                {
                    _daliManager.H(device, attribute);
                }
            }

            Bus bus = attribute.Owner as Bus;
            if (bus != null)
            {
                if (DaliLineBus.Type == bus.Type)
                {
                    _daliManager.UpdateLineDisplayName(bus.ID, bus.Name);
                }
            }
        }

        protected override void OnDevicesCreated(ISystemDevice[] devices)
        {
            // Only the first device's type is checked, so a batch is expected to share a single
            // type.
            if (devices.Length > 0)
            {
                if (devices[0].Type == DaliBallastType.DaliBallast) //each time a ballast device will be assigned to the model.
                {
                    foreach (ISystemDevice device in devices)
                    {
                        // Setting a placeholder address raises OnAttributeChanged for each device
                        // before the devices are added.
                        device.FindSoleInterface(DaliLineInputBusInterface.Type).SetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress, new DaliDeviceAddress(Guid.Empty, Torverex.Dali.DaliProtocolType.Ecg, 0)); // forces action of OnAttributeChanged
                    }

                    _daliManager.AddDaliDevices(devices);
                }
                else if (new Collection<ISystemDeviceType>() { DaliInputTypes.DaliLightSensor, DaliInputTypes.DaliPir, DaliInputTypes.DaliButton }.Contains(devices[0].Type))
                { // each time a Input Sensor Dev will be assigned to the model 
                    foreach (ISystemDevice device in devices)
                    {
                        device.FindSoleInterface(DaliLineInputBusInterface.Type).SetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress, new DaliDeviceAddress(Guid.Empty, Torverex.Dali.DaliProtocolType.Ecg, 0)); // forces action of OnAttributeChanged
                    }

                    _daliManager.AddDaliDevices(devices);
                }
            }
        }

        protected override void OnDevicesDeleted(ISystemDevice[] devices)
        {
            if (devices.Length > 0)
            {
                List<ISystemDevice> deviceList = new List<ISystemDevice>();

                foreach (ISystemDevice dev in devices)
                {
                    // all dali devices come through here, first filter them out
                    if (DaliBallastType.IsDaliDevice(dev))
                    {
                        deviceList.Add(dev);
                    }
                }

                if (deviceList.Count > 0)
                {
                    ISystemDevice[] devs = deviceList.ToArray();
                    _daliManager.RemoveDaliDevices(devs);
                }
            }
        }

        private void ConnectSymplDaliMasterInterfaces()
        {
            for (int i = 0; i < Model.Devices.Count; i++)
            {
                ISystemDevice systemDevice = Model.Devices[i];

                if (systemDevice.Type == SymplNodeTypes.SymplDali)
                {
                    foreach (BusInterface busInterface in systemDevice.GetInterfaces(DaliLineBus.MasterRole.InterfaceType))
                    {
                        // Only master interfaces attached to a bus get pseudo lines.
                        if (busInterface.BusConnection != null)
                        {
                            // create pseudo dali lines for backward sl support
                            _daliManager.ConnectInterface(busInterface);
                        }
                    }
                }
            }
        }

        private void ConnectSlaveInterface(BusRole role, BusInterface busInterface)
        {
            ExternalDaliLine line = _daliManager.GetDaliLine(role.Bus.ID);

            // If the bus has no line, the address is left unchanged and nothing is added.
            if (line != null)
            {
                // correct line engine id
                DaliDeviceAddress address = busInterface.GetAttributeValue<DaliDeviceAddress>(DaliLineInputBusInterface.AttributeDeviceAddress);
                // The address is modified locally and then written back, so the attribute-change
                // handlers run.
                address.LineEngineId = role.Bus.ID;
                busInterface.SetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress, address);

                line.AddDevice(busInterface.Device);
            }
        }

        private void DisconnectSlaveInterface(BusRole role, BusInterface busInterface)
        {
            if (role?.Bus == null || _daliManager.GetDaliLine(role.Bus.ID) != null)
            {
                // correct line engine id
                DaliDeviceAddress address = busInterface.GetAttributeValue<DaliDeviceAddress>(DaliLineInputBusInterface.AttributeDeviceAddress);
                // Guid.Empty detaches the address from any line engine.
                address.LineEngineId = Guid.Empty;
                busInterface.SetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress, address);
            }
        }

        private void RemoveDeviceFromLine(DaliDeviceAddress address)
        {
            ExternalDaliLine line = _daliManager.GetDaliLine(address.LineEngineId);
            // An address whose engine ID has no line (for example Guid.Empty) is ignored.
            line?.RemoveDevice(address);
        }
        #endregion
    }
}
