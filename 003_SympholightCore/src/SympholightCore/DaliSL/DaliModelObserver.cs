/*
 * Keeps an ExternalDaliManager in step with the system model by reacting to model loads, bus and
 * device creation or deletion, interface connects and disconnects, and attribute changes. A model
 * load or change disables group-membership updates and registers DALI lines and devices. It also
 * counts devices whose address carries instance number 255, starts line engines not already
 * running, and connects master interfaces of SymplDali nodes. Resynchronize repeats that
 * master-interface connection. NotifyResynchronizeCompleted then re-enables group-membership
 * updates, builds ballast group membership and rechecks the mass-initialization counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Enums;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.Interfaces.Dali;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Dali;

namespace SympholightCore.DaliSL
{
  sealed class DaliModelObserver : ShowTopologyObserver, IModelObserver
  {
    /// <summary>
    /// An address whose InstanceNo equals this value is counted as waiting for mass initialization
    /// during a model load.
    /// </summary>
    const byte MassInitializeInstanceNo = 255;

    readonly ExternalDaliManager _extDalimanager;

    #region public api
    public DaliModelObserver(Torverex.Devices.Contracts.Internal.Configuration.ISystemModel model, ExternalDaliManager extDaliManager) : base(model)
    {
      _extDalimanager = extDaliManager;
    }

    #region IModelObserver implementation


    /// <summary>
    /// Group-membership updates stay off from here until NotifyResynchronizeCompleted sets the flag
    /// back to true.
    /// </summary>
    public void BeforePrepareModelChange()
    {
      _extDalimanager.DoUpdateMemberInGroups = false;
    }
    public void PrepareModelChange()
    {
      _extDalimanager.DoUpdateMemberInGroups = false;
    }
    /// <summary>
    /// Always reports success; the only work is reconnecting SymplDali master interfaces.
    /// </summary>
    public bool Resynchronize()
    {
      #region connect master interfaces to busses
      docu_ups();
      #endregion
      return true;
    }
    /// <summary>
    /// Order matters: updates are re-enabled before CreateBallastsMemberOfGroups runs, and the
    /// mass-initialization counter is checked last.
    /// </summary>
    public void NotifyResynchronizeCompleted()
    {
      _extDalimanager.NotifyResynchronizeCompleted();
      _extDalimanager.DoUpdateMemberInGroups = true;
      _extDalimanager.CreateBallastsMemberOfGroups();
      _extDalimanager.CheckWaitingForMassInitializingDeviceCounterForZero();
    }

    /// <summary>
    /// Nothing to prepare, so saving is never blocked.
    /// </summary>
    public bool PrepareSaveToStream()
    {
      return true;
    }

    public void NotifySaveToStreamCompleted()
    {
    }
    #endregion

    #region topology observer overrides
    /// <summary>
    /// Only ModelChanged and ModelLoaded do any work; every other caller type falls through the
    /// switch untouched.
    /// </summary>
    protected override void LoadFromModel(UpdateCallerType callerType)
    {
      switch (callerType)
      {
        case UpdateCallerType.ModelChanged:
        case UpdateCallerType.ModelLoaded:
          {
            #region add all lines to DaliManager
            // Turned off here and not turned back on in this method; NotifyResynchronizeCompleted
            // re-enables it.
            _extDalimanager.DoUpdateMemberInGroups = false;
            foreach (var bus in Model.Busses)
            {
              if (bus.Type == DaliLineBus.Type)
                _extDalimanager.AddLine(bus, false);
            }
            #endregion

            #region insert known devices
            // Every device whose type is in TypeCollection is handed to the manager before any
            // addresses are processed.
            var diKnownDevices = new List<ISystemDevice>();
            foreach (var device in Model.Devices)
            {
              if (DaliTypes.TypeCollection.Contains(device.Type))
                diKnownDevices.Add(device);
            }
            _extDalimanager.AddDaliDevices(diKnownDevices.ToArray());
            // The counter is reset before the address loop recounts, so repeated loads do not add
            // to an earlier total.
            _extDalimanager.ResetWaitingForMassInitializingDeviceCounter();
            #endregion

            #region update device addresses
            foreach (var device in diKnownDevices)
            {
              // Only devices whose input bus interface is connected to a bus and holds a valid
              // address are added to that bus's line.
              if (DaliTypes.IsDaliDeviceType(device.Type))
              {
                var bo = device.FindSoleInterface(DaliLineInputBusInterface.Type)?.BusConnection;
                if(bo?.Bus != null)
                {
                  DaliDeviceAddress addr = device.FindSoleInterface(DaliLineInputBusInterface.Type)
                    .GetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress);
                  if (addr.IsValid)
                  {
                    ExternalDaliLine line = _extDalimanager.GetDaliLine(bo.Bus.ID);
                    line.AddDevice(device);
                    if (addr.InstanceNo == MassInitializeInstanceNo)
                      _extDalimanager.IncWaitingForMassInitializingDeviceCounter();
                  }
                }
              }
            }
            // Start all lines
            foreach (var line in _extDalimanager.ExternalLines)
            {
              //engine already running
              if (line.Value.LineEngine.ThreadState == DaliThreadState.Running)
                continue;
              // An engine is started only when its thread state is not Running, so an engine
              // already running is left alone.
              line.Value.LineEngine.StartEngineThread();
            }
            #endregion

            // Runs after counting, so the check sees the fresh total, which is zero when no
            // address carries instance 255.
            _extDalimanager.CheckWaitingForMassInitializingDeviceCounterForZero();
            docu_ups();
          }
          break;
      }
    }

    protected override void Clear()
    {
      _extDalimanager.Clear();
    }

    /// <summary>
    /// The two type checks are independent. A slave interface has its address stamped with the bus
    /// and is added to the line; a master interface is connected through the manager.
    /// </summary>
    protected override void OnDeviceConnected(IBusRole role, IBusInterface busInterface)
    {
      if (busInterface.Type == DaliLineBus.SlaveRole.InterfaceType)
      {
        ConnectSlaveInterface(role, busInterface);
      }
      if (busInterface.Type == DaliLineBus.MasterRole.InterfaceType)
      {
        _extDalimanager.ConnectInterface(busInterface);
      }
    }

    /// <summary>
    /// A master interface is disconnected only when the role and its bus are known. For a slave
    /// interface only the stored LineEngineId is cleared; RemoveDevice is not called here.
    /// </summary>
    protected override void OnDeviceDisconnected(IBusRole role, IBusInterface busInterface)
    {
      if (busInterface.Type == DaliLineBus.MasterRole.InterfaceType)
      {
        if (role?.Bus != null)
        {
          _extDalimanager.DisconnectInterface(busInterface, role.Bus.ID);
        }
      }
      if (busInterface.Type == DaliLineBus.SlaveRole.InterfaceType)
      {
        DisconnectSlaveInterface(role, busInterface);
      }
    }

    /// <summary>
    /// Passes true here, whereas LoadFromModel passes false when registering lines.
    /// </summary>
    protected override void OnBusCreated(IBus bus)
    {
      if (bus.Type == DaliLineBus.Type)
        _extDalimanager.AddLine(bus, true);
    }

    protected override void OnBusDeleted(IBus bus)
    {
      if (bus.Type == DaliLineBus.Type)
      {
        _extDalimanager.DeleteLine(bus.ID);
      }
    }

    /// <summary>
    /// Reads the address as it stands when the changing notification arrives and removes it from
    /// the line whose id it carries.
    /// </summary>
    protected override void OnAttributeChanging(IAttributeAccessorBase attribute)
    {
      //if changing device address of a dali device, free old address
      if (attribute.Descriptor is DaliDeviceAddressAttributeDescriptor)
      {
        FreeAddress((DaliDeviceAddress)(attribute.GetValue()));
      }
    }
    /// <summary>
    /// Three independent checks. An address attribute on a bus interface reserves the new address
    /// for the owning device and updates it. An attribute on a DALI SystemDevice updates that
    /// device. A rename of a DALI line bus updates the line's display name.
    /// </summary>
    protected override void OnAttributeChanged(IAttributeAccessorBase attribute)
    {
      if (attribute.Descriptor is DaliDeviceAddressAttributeDescriptor)
      {
        var dev = (attribute.Owner as IBusInterface)?.Device;
        if (dev != null)
        {
          //if changing device address of a known dali device, reserve new address
          _extDalimanager.ReserveAddress(dev.ID,
            (DaliDeviceAddress)(attribute.GetValue()));
          _extDalimanager.UpdateDevice(dev, attribute);
        }
      }

      // only update dali device to update display name on device related changes not on device interface related changes
      if (attribute.Owner is SystemDevice device && DaliTypes.TypeCollection.Contains(device.Type))
      {
        _extDalimanager.UpdateDevice(device, attribute);
      }

      var line = attribute.Owner as IBus;
      if (line != null && DaliLineBus.Type == line.Type)
      {
        _extDalimanager.UpdateLineDisplayName(line.ID, line.Name);
      }


    }


    /// <summary>
    /// Only the first device's type decides whether the whole batch is handled, so a mixed array is
    /// processed or skipped as a unit.
    /// </summary>
    protected override void OnDevicesCreated(ISystemDevice[] devices)
    {
      if (devices.Length == 0)
        return;
      var devicesToAdd = new System.Collections.ObjectModel.Collection<ISystemDeviceType> {
          DaliBallastType.DaliBallast,
          DaliOsmInputTypes.DaliLightSensor,
          DaliOsmInputTypes.DaliPir,
          DaliOsmInputTypes.DaliButton,
          DaliStdInputTypes.DaliStdInputDevice,
          DaliStdInputTypes.DaliStdInputGeneric,
          DaliStdInputTypes.DaliStdInputAbsolute,
          DaliStdInputTypes.DaliStdInputPushButton,
          DaliStdInputTypes.DaliStdInputOccupancySensor,
          DaliStdInputTypes.DaliStdInputLightSensor
        };
      if (devicesToAdd.Contains(devices[0].Type))
      {
        // Assign an unset device address carrying the protocol type of each device.

        foreach (var device in devices)
        {
          // Checks run in order ballast, standard input, then other input device; a device
          // matching none keeps DaliProtocolType.None.
          var protType = DaliProtocolType.None;
          if (DaliBallastType.IsDaliBallastDevice(device))
            protType = DaliProtocolType.Standard;
          else if (DaliStdInputTypes.IsDaliStdInputDevice(device))
            protType = DaliProtocolType.StandardInput;
          else if (DaliOsmInputTypes.IsDaliOsmInputDevice(device))
            protType = DaliProtocolType.InputDevice;

          // Guid.Empty marks the address as not yet tied to a line; ConnectSlaveInterface fills in
          // the bus ID when the interface connects.
          device.FindSoleInterface(DaliLineInputBusInterface.Type)
            .SetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress,
              new DaliDeviceAddress(Guid.Empty, protType, 255, 255));
        }

        _extDalimanager.AddDaliDevices(devices);
      }
    }

    /// <summary>
    /// Non-DALI devices are filtered out, and RemoveDaliDevices is not called when none remain.
    /// </summary>
    protected override void OnDevicesDeleted(ISystemDevice[] devices)
    {
      if (devices.Length == 0)
        return;
      var lstDevices = new List<ISystemDevice>();
      foreach (var device in devices)
      {
        if (DaliTypes.IsDaliDevice(device))
        {
          lstDevices.Add(device);
        }
      }
      if (lstDevices.Count > 0)
      {
        var array = lstDevices.ToArray();
        _extDalimanager.RemoveDaliDevices(array);
      }
    }
    #endregion

    #endregion

    #region private helpers
    /// <summary>
    /// Walks every model device by index and, for SymplDali nodes, connects each master interface
    /// that has a bus connection.
    /// </summary>
    void docu_ups()
    {
      for (int nDeviceIndex = 0; nDeviceIndex < Model.Devices.Count; nDeviceIndex++)
      {
        var device = Model.Devices[nDeviceIndex];
        if (device.Type == SymplNodeTypes.SymplDali)
        {
          var coDeviceInterfaces = device.GetInterfaces(DaliLineBus.MasterRole.InterfaceType);
          foreach (var itf in coDeviceInterfaces)
          {
            if (itf.BusConnection != null)
              _extDalimanager.ConnectInterface(itf);
          }
        }
      }
    }
    /// <summary>
    /// Does nothing if the bus has no registered line. Otherwise it sets the address's LineEngineId
    /// to the bus ID and writes the address back before adding the device to the line.
    /// </summary>
    void ConnectSlaveInterface(IBusRole role, IBusInterface busInterface)
    {
      var line = _extDalimanager.GetDaliLine(role.Bus.ID);

      if (line != null)
      {
        DaliDeviceAddress addr = busInterface.GetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress);
        addr.LineEngineId = role.Bus.ID;
        busInterface.SetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress, addr);
        line.AddDevice(busInterface.Device);
      }
    }

    void DisconnectSlaveInterface(IBusRole role, IBusInterface busInterface)
    {
      var line = _extDalimanager.GetDaliLine(role.Bus.ID);
      if (line != null)
      {
        DaliDeviceAddress addr = busInterface.GetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress);
        addr.LineEngineId = Guid.Empty;
        busInterface.SetAttributeValue(DaliLineInputBusInterface.AttributeDeviceAddress, addr);
      }
    }

    /// <summary>
    /// Finds the line through the address's LineEngineId; if no line is returned, nothing is
    /// removed.
    /// </summary>
    void FreeAddress(DaliDeviceAddress addr)
    {
      var line = _extDalimanager.GetDaliLine(addr.LineEngineId);
      line?.RemoveDevice(addr);
    }
    #endregion
  }
}
