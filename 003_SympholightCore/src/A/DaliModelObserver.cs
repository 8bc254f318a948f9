/*
 * Mirrors the system model into an ExternalDaliManager, with one line engine per DALI line bus. It
 * hands the model's DALI devices to the manager and forwards later bus, connection, attribute and
 * device changes. During a model change the manager's group-membership updates are switched off,
 * and only NotifyResynchronizeCompleted switches them back on. A full load in LoadFromModel clears
 * the manager and rebuilds lines before devices, so each device can find its line. It then counts
 * ballasts waiting for mass initialisation, starts engine threads and connects gateway master
 * interfaces. Slave (device) and master (gateway) bus interfaces are handled differently on
 * connect and disconnect.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration.Enums;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Interfaces.Dali;
using SympholightCore.DaliSL;
using System.Linq;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using IAttributedElement = Torverex.Devices.Contracts.Internal.Configuration.Attributes.IAttributedElement;
using AttributeDescriptor = Torverex.Devices.Configuration.Attributes.AttributeDescriptor;

namespace A
{
    /// <summary>
    /// Observes the current show model and creates <see cref="ExternalDaliLine"/> objects
    /// for all <see cref="DaliLineBus"/> objects and adds all Dali devices of the model to the Dali manager.
    /// </summary>
    internal sealed class DaliModelObserver : ShowTopologyObserver, IModelObserver
    {
        /// <summary>
        /// Every handler in this observer acts only through this manager.
        /// </summary>
        private readonly ExternalDaliManager daliMgr;

        /// <summary>
        /// Initializes the observer.
        /// </summary>
        public DaliModelObserver(ISystemModel model, ExternalDaliManager daliManager) : base(model)
        {
            this.daliMgr = daliManager;
        }

        /// <summary>
        /// Both preparation hooks switch group-membership updates off so the manager does not
        /// update groups while the model is changing. They stay off until
        /// NotifyResynchronizeCompleted.
        /// </summary>
        public void BeforePrepareModelChange()
        {
            daliMgr.DoUpdateMemberInGroups = false;
        }

        public void PrepareModelChange()
        {
            daliMgr.DoUpdateMemberInGroups = false;
        }

        /// <summary>
        /// Reconnects gateway master interfaces and always reports success, so this observer never
        /// vetoes a resynchronisation.
        /// </summary>
        public bool Resynchronize()
        {
            StartLineEngines();
            return true;
        }

        public void NotifyResynchronizeCompleted()
        {
            // The order matters: the layout group is registered and updates are re-enabled before
            // ballast group members are created, and the waiting counter is checked last.
            daliMgr.RegisterLayoutGroup();
            daliMgr.DoUpdateMemberInGroups = true;
            daliMgr.CreateBallastsMemberOfGroups();
            daliMgr.CheckWaitingForMassInitializingDeviceCounterForZero();
        }

        public bool PrepareSaveToStream()
        {
            return true;
        }

        public void NotifySaveToStreamCompleted()
        {
        }

        /// <summary>
        /// Implementation of abstract member. Creates <see cref="ExternalDaliLine"/> objects for 
        /// <see cref="DaliLineBus"/> objects in the system model and adds all Dali devices of the model.
        /// </summary>        
        protected override void LoadFromModel(UpdateCallerType callerType)
        {
            // Any other caller type leaves the manager unchanged.
            switch (callerType)
            {
                case UpdateCallerType.NewFromModel:
                case UpdateCallerType.ResynchronizeFromModel:
                // A show read from its file ends its update with FileOperation (no copy of the
                // observer names it; without it a loaded show gets no DALI lines).
                case UpdateCallerType.FileOperation:
                    // Empty and create the external dali lines.
                    daliMgr.Clear();
                    // Kept off for the whole rebuild; NotifyResynchronizeCompleted turns it back
                    // on.
                    daliMgr.DoUpdateMemberInGroups = false;
                    foreach (IBus bus in this.Model.Busses)
                    {
                        if (bus.Type == DaliLineBus.Type)
                        {
                            // Lines are created before any device is assigned below, so
                            // GetDaliLine can find each ballast's line. The false argument differs
                            // from OnBusCreated, which passes true for a bus added later.
                            daliMgr.CreateLineEngine(bus, false);
                        }
                    }
                    List<ISystemDevice> newDevices = new List<ISystemDevice>();
                    // Collect all dali devices of the model.
                    foreach (ISystemDevice device in this.Model.Devices)
                    {
                        // Every DALI device type is handed to the manager, but only ballasts are
                        // attached to lines below.
                        if (DaliTypes.TypeCollection.Contains(device.Type))
                        {
                            newDevices.Add(device);
                        }
                    }
                    daliMgr.AddDaliDevices(newDevices.ToArray());
                    // The counter is reset after the devices are added and then raised once per
                    // ballast attached to a line. With three connected, addressed ballasts and one
                    // unconnected ballast it reaches 3.
                    daliMgr.ResetWaitingForMassInitializingDeviceCounter();
                    foreach (ISystemDevice newDevice in newDevices)
                    {
                        if (DaliBallastType.IsDaliBallastDeviceType(newDevice.Type))
                        {
                            IBusRole role = newDevice.FindSoleInterface(DaliLineInputBusInterface.Type)?.BusConnection;
                            // A ballast is attached only when its line input interface is
                            // connected to a bus and its device address is valid; other ballasts
                            // stay in the manager without a line.
                            if (role?.Bus != null && newDevice.FindSoleInterface(DaliLineInputBusInterface.Type).GetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress).IsValid)
                            {
                                ExternalDaliLine daliLine = daliMgr.GetDaliLine(role.Bus.ID);
                                daliLine.AddDevice(newDevice);
                                daliMgr.IncWaitingForMassInitializingDeviceCounter();
                            }
                        }
                    }

                    foreach (KeyValuePair<Guid, ExternalDaliLine> pair in daliMgr.ExternalLines)
                    {
                        // An engine that is already running is left alone, so a reload does not
                        // start a second thread for it.
                        if (pair.Value.LineEngine.ThreadState != DaliThreadState.Running)
                        {
                            pair.Value.LineEngine.StartEngineThread();
                        }
                    }

                    // Checked only after every engine is started, so a load with no attached
                    // ballasts can end its wait at once.
                    daliMgr.CheckWaitingForMassInitializingDeviceCounterForZero();
                    // Gateway master interfaces are connected last, once lines and devices exist.
                    StartLineEngines();
                    break;
            }
        }

        protected override void Clear()
        {
            daliMgr.Clear();
        }

        /// <summary>
        /// Slave interfaces belong to line devices and master interfaces to gateways; an interface
        /// of any other type is ignored.
        /// </summary>
        protected override void OnDeviceConnected(IBusRole role, IBusInterface busInterface)
        {
            if (busInterface.Type == DaliLineBus.SlaveRole.InterfaceType)
            {
                OnSlaveBusinterfaceConnected(role, busInterface);
            }
            if (busInterface.Type == DaliLineBus.MasterRole.InterfaceType)
            {
                daliMgr.ConnectInterface(busInterface);
            }          
        }

        protected override void OnDeviceDisconnected(IBusRole role, IBusInterface busInterface)
        {
            if (busInterface.Type == DaliLineBus.MasterRole.InterfaceType)
            {
                // Without a bus there is no line id to disconnect from, so a master interface with
                // no bus is skipped.
                if (role?.Bus != null)
                {
                    daliMgr.DisconnectInterface(busInterface, role.Bus.ID);
                }
            }
            if (busInterface.Type == DaliLineBus.SlaveRole.InterfaceType)
            {
                OnSlaveBusinterfaceDisconnected(role, busInterface);
            }
        }

        protected override void OnBusCreated(IBus bus)
        {
            if (bus.Type == DaliLineBus.Type)
            {
                // Passes true, unlike the full load in LoadFromModel, because this bus is added
                // while the show is open.
                daliMgr.CreateLineEngine(bus, true);
            }
        }

        protected override void OnBusDeleted(IBus bus)
        {
            if (bus.Type == DaliLineBus.Type)
            {
                daliMgr.RemoveLineEngine(bus.ID);
            }
        }


        /// <summary>
        /// Checks whether the attribute changing is a dali device address and removes the device from the 
        /// corresponding <see cref="ExternalDaliLine"/> object.
        /// </summary>
        protected override void OnAttributeChanging(IAttributeAccessorBase attribute)
        {
            // Runs before the value changes, so GetValue still yields the old address, and the
            // device is removed from the line that address points to. OnAttributeChanged then
            // handles the new value.
            if (attribute.Descriptor is DaliDeviceAddressAttributeDescriptor)
            {
                RemoveDevice((DaliDeviceAddress)attribute.GetValue());
            }
        }

        /// <summary>
        /// Checks whether the changed attribute is a dali device address, belongs to a dali device or to a dali line bus,
        /// and updates the Dali manager accordingly.
        /// </summary>
        protected override void OnAttributeChanged(IAttributeAccessorBase attribute)
        {
            // The three checks below are independent, so one change can run more than one of them.
            if (attribute.Descriptor is DaliDeviceAddressAttributeDescriptor)
            {
                var device = (attribute.Owner as IBusInterface)?.Device;
                if (device != null)
                {
                    // For an address attribute the owner is taken as a bus interface, and its
                    // device id keys the update.
                    daliMgr.UpdateDeviceAddressAtVirtualDevice(device.ID, (DaliDeviceAddress)attribute.GetValue());
                    daliMgr.DoTestMatchDevice(device, attribute);
                }
            }
            SystemDevice systemDevice = attribute.Owner as SystemDevice;
            if (systemDevice != null && DaliTypes.TypeCollection.Contains(systemDevice.Type))
            {
                daliMgr.DoTestMatchDevice((ISystemDevice)systemDevice, attribute);
            }

            if (attribute.Owner is IBus bus && DaliLineBus.Type == bus.Type)
            {
                 // Keeps the line's display name in step when a DALI line bus is renamed.
                 daliMgr.UpdateLineDisplayName(bus.ID, bus.Name);
            }
        }

        protected override void OnDevicesCreated(ISystemDevice[] devices)
        {
            if (devices.Length > 0)
            {
                // Only the first device's type is checked, and that result decides for the whole
                // batch.
                if (devices[0].Type == DaliBallastType.DaliBallast)
                {
                    foreach (ISystemDevice dev in devices)
                    {
                        // Each new device starts on no line, with an empty line id, the default
                        // protocol and address 0. A later connection to a line sets the line id in
                        // OnSlaveBusinterfaceConnected.
                        dev.FindSoleInterface(DaliLineInputBusInterface.Type).SetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress, new DaliDeviceAddress(Guid.Empty, default(DaliProtocolType), 0));
                    }
                    daliMgr.AddDaliDevices(devices);
                }
                else
                {
                    // Built on each call; besides ballasts, only these three input types are
                    // passed to the manager on creation.
                    Collection<ISystemDeviceType> daliInputTypes = new Collection<ISystemDeviceType>
                    {
                        DaliOsmInputTypes.DaliLightSensor,
                        DaliOsmInputTypes.DaliPir,
                        DaliOsmInputTypes.DaliButton
                    };
                    if (daliInputTypes.Contains(devices[0].Type))
                    {
                        foreach (ISystemDevice dev in devices)
                        {
                            dev.FindSoleInterface(DaliLineInputBusInterface.Type).SetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress, new DaliDeviceAddress(Guid.Empty, default(DaliProtocolType), 0));
                        }
                        daliMgr.AddDaliDevices(devices);
                    }
                }
            }
        }

        protected override void OnDevicesDeleted(ISystemDevice[] devices)
        {
            if (devices.Length > 0)
            {
                List<ISystemDevice> daliBallastList = new List<ISystemDevice>();
                foreach (ISystemDevice device in devices)
                {
                    // Keeps every DALI device, not only ballasts, despite the list name; any
                    // non-DALI device in the batch is ignored.
                    if (DaliTypes.IsDaliDevice(device))
                    {
                        daliBallastList.Add(device);
                    }
                }

                if (daliBallastList.Count > 0)
                {
                    ISystemDevice[] ballasts = daliBallastList.ToArray();
                    daliMgr.RemoveDaliDevices(ballasts);
                }
            }
        }

        private void StartLineEngines()
        {
            // Copies the device collection first, so the loop works on a fixed snapshot.
            ISystemDevice[] devices = Model.Devices.ToArray();
            ISystemDeviceType gateway = SymplNodeTypes.SymplDali;
            for (int i = 0; i < devices.Length; i++)
            {
                var device = devices[i];
                if (device.Type == gateway)
                {
                    ReadOnlyCollection<IBusInterface> daliMasters = device.GetInterfaces(DaliLineBus.MasterRole.InterfaceType);

                    foreach (IBusInterface busInterface in daliMasters)
                    {
                        // Only master interfaces that are connected to a bus are handed to the
                        // manager.
                        if (busInterface.BusConnection != null)
                        {
                            daliMgr.ConnectInterface(busInterface);
                        }
                    }
                }
            }
        }

        private void OnSlaveBusinterfaceConnected(IBusRole role, IBusInterface busInterface)
        {
            // If the bus has no line engine, the interface is left unchanged.
            ExternalDaliLine externalLine = daliMgr.GetDaliLine(role.Bus.ID);
            if (externalLine != null)
            {
                DaliDeviceAddress address = busInterface.GetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress);
                // The address is read, given the bus id as its line id and written back, so the
                // interface's attribute names the line it now belongs to.
                address.LineEngineId = role.Bus.ID;
                busInterface.SetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress, address);
                externalLine.AddDevice(busInterface.Device);
            }
        }

        private void OnSlaveBusinterfaceDisconnected(IBusRole role, IBusInterface busInterface)
        {
            // Unlike the connect path, this accepts a null role or bus and then does nothing.
            ExternalDaliLine externalLine = role?.Bus != null ? daliMgr.GetDaliLine(role.Bus.ID) : null;
            if (externalLine != null)
            {
                DaliDeviceAddress address = busInterface.GetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress);
                // new Guid() is Guid.Empty, the same "no line" id that new devices get in
                // OnDevicesCreated.
                address.LineEngineId = new Guid();
                busInterface.SetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress, address);
            }
        }

        private void RemoveDevice(DaliDeviceAddress address)
        {
            // An address whose line id matches no line engine gives null, and then nothing is
            // removed.
            ExternalDaliLine line = daliMgr.GetDaliLine(address.LineEngineId);
            line?.RemoveDevice(address);
        }
    }
}
