/*
 * Models one device type offered for adding to the project setup tree, together with the attached
 * device types that can hang off its buses. The constructor copies the type's names. When it is
 * given a list of attachable project types, it records whether this type is itself in that list
 * and calls SetDeviceTypes, which builds a child view model for each listed type that has a
 * matching endpoint interface. Children receive the same list and this instance as Parent, so
 * their constructors run the same matching on their own bus interfaces. The instance acts as a
 * drag source that offers a copy of itself, and its command hands it to the parent tree view
 * model.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Torverex.Dali.Annotations;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.Devices.Interfaces.EBus.Topology;
using Torverex.Devices.Interfaces.Serial.Topology;
using Torverex.Devices.Interfaces.SymplTrace.Topology;
using Sympholight.Common.Behaviors;
using Sympholight.Common.Commands;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
  /// <summary>
  /// Represents a ControllerType that can be added to the project
  /// </summary>
  public class ControllerTypeViewModel
    : INotifyPropertyChanged, IDragSource
  {
    private bool _isVisible;
    private readonly ControllersInProjectTreeVm _parentTreeViewModel;
    private IBusInterfaceDescriptor _busInterfaceDescriptor;
    private readonly string _displayName;
    private readonly string _manufacturer;
    private readonly ISystemDeviceType _deviceType;
    private bool _isSelected;
    /// <summary>
    /// Fixed in the constructor, whereas the three bus flags below are set only by SetDeviceTypes
    /// or by a parent's object initializer.
    /// </summary>
    private readonly bool _isAttachedDevice;
    private bool _isEbusController;
    private bool _isSageTraceController;
    private bool _isSerialRs485Controller;
    private readonly ObservableCollection<ControllerTypeViewModel> _attachedDevices;
    private readonly ControllerTypeViewModel _parent;

    public ControllerTypeViewModel(
      ControllersInProjectTreeVm parentTreeViewModel
      , ISystemDeviceType controllerDeviceType
      , ReadOnlyCollection<ISystemDeviceType> projectAttachedTypeList = null
      , ControllerTypeViewModel parent = null
      , IBusInterfaceDescriptor busInterfaceDescriptor = null
    )
    {
      _deviceType = controllerDeviceType;
      _displayName = controllerDeviceType.DisplayName;
      _manufacturer = controllerDeviceType.Manufacturer;
      _parentTreeViewModel = parentTreeViewModel;
      _busInterfaceDescriptor = busInterfaceDescriptor;
      _parent = parent;
      _isVisible = true;
      _isSelected = false;

      _attachedDevices = new ObservableCollection<ControllerTypeViewModel>();
      if (projectAttachedTypeList != null)
      {
        // True when this type is itself one of the attachable project types; stays false when no
        // list is passed.
        _isAttachedDevice = projectAttachedTypeList.Contains(controllerDeviceType);
        SetDeviceTypes(controllerDeviceType, projectAttachedTypeList);
      }

      // The command parameter is ignored; the command always passes this instance on to the parent
      // tree view model.
      AddDummyDeviceToShowCmd = new RelayCommand(AddDummyControllerToShow);
    }

    public IBusInterfaceDescriptor BusInterfaceDescriptor
    {
      get { return _busInterfaceDescriptor; }
      private set { _busInterfaceDescriptor = value; }
    }

    public bool IsAttachedDevice
    {
      get { return _isAttachedDevice; }
    }

    public bool IsEbusController
    {
      get { return _isEbusController; }
      private set { _isEbusController = value; }
    }
    public bool IsSymplTraceController
    {
      get { return _isSageTraceController; }
      private set { _isSageTraceController = value; }
    }
    public bool IsSerialRs485Controller
    {
      get { return _isSerialRs485Controller; }
      private set { _isSerialRs485Controller = value; }
    }

    public ICommand AddDummyDeviceToShowCmd { get; }

    /// <summary>
    /// For each EBus, SymplTrace or RS485 master interface of this type, it stores that interface
    /// as BusInterfaceDescriptor and adds one child per attachable type owning a matching endpoint.
    /// With several master interfaces the last one wins. Example: one EBus master and the list [A
    /// with one EBus endpoint, B without, C with two] gives children A and C, with C bound to its
    /// first endpoint, and sets IsEbusController.
    /// </summary>
    private void SetDeviceTypes(
      ISystemDeviceType deviceType
      , ReadOnlyCollection<ISystemDeviceType> projectAttachedTypeList
    )
    {
      for (
        int i = 0;
        i < deviceType.BusInterfaces.Count();
        i++
      )
      {
        if (deviceType.BusInterfaces.ElementAt(i).Type.Equals(
          EBusBus.MasterRole.InterfaceType))
        {
          BusInterfaceDescriptor = deviceType.BusInterfaces.ElementAt(i);

          if (projectAttachedTypeList != null)
          {
            for (int j = 0; j < projectAttachedTypeList.Count; j++)
            {
              for (
                int k = 0;
                k < projectAttachedTypeList[j].BusInterfaces.Count();
                k++
              )
              {
                if (projectAttachedTypeList[j].BusInterfaces.ElementAt(k).Type
                  .Equals(EBusBus.EndpointRole.InterfaceType))
                {
                  // The initializer runs after the child's own constructor, so the child's flag
                  // ends up true whatever its own SetDeviceTypes found; the child's descriptor is
                  // the matched endpoint interface.
                  AttachedDevices.Add(new ControllerTypeViewModel(
                    _parentTreeViewModel
                    , projectAttachedTypeList[j]
                    , projectAttachedTypeList
                    , this
                    , projectAttachedTypeList[j].BusInterfaces.ElementAt(k))
                    { IsEbusController = true });
                  // The parent flag becomes true only once a child was added; with no match it
                  // keeps its previous value.
                  IsEbusController = true;
                  // Leaves only the k loop, so each attachable type yields at most one child per
                  // master interface while the j loop goes on with the next type.
                  break;
                }
              }
            }
          }
        }
        else if (deviceType.BusInterfaces.ElementAt(i).Type.Equals(
          SymplTraceSensorBus.MasterBusInterfaceType))
        {
          BusInterfaceDescriptor = deviceType.BusInterfaces.ElementAt(i);

          if (projectAttachedTypeList != null)
          {
            for (int j = 0; j < projectAttachedTypeList.Count; j++)
            {
              for (
                int k = 0;
                k < projectAttachedTypeList[j].BusInterfaces.Count();
                k++
              )
              {
                if (projectAttachedTypeList[j].BusInterfaces.ElementAt(k).Type
                  .Equals(SymplTraceSensorBus.SlaveBusInterfaceType))
                {
                  AttachedDevices.Add(new ControllerTypeViewModel(
                    _parentTreeViewModel
                    , projectAttachedTypeList[j]
                    , projectAttachedTypeList
                    , this
                    , projectAttachedTypeList[j].BusInterfaces.ElementAt(k))
                    { IsSymplTraceController = true });
                  IsSymplTraceController = true;
                  break;
                }
              }
            }
          }
        }
        else if (deviceType.BusInterfaces.ElementAt(i).Type.Equals(
          SerialRs485Bus.MasterRole.InterfaceType))
        {
          BusInterfaceDescriptor = deviceType.BusInterfaces.ElementAt(i);

          if (projectAttachedTypeList != null)
          {
            for (int j = 0; j < projectAttachedTypeList.Count; j++)
            {
              for (
                int k = 0;
                k < projectAttachedTypeList[j].BusInterfaces.Count();
                k++
              )
              {
                // Unlike the EBus and SymplTrace branches, this match compares interface type
                // names instead of the type objects.
                if (projectAttachedTypeList[j].BusInterfaces.ElementAt(k).Type.Name.Equals(
                  SerialRs485Bus.EndpointRole.InterfaceType.Name))
                {
                  AttachedDevices.Add(new ControllerTypeViewModel(
                    _parentTreeViewModel
                    , projectAttachedTypeList[j]
                    , projectAttachedTypeList
                    , this
                    , projectAttachedTypeList[j].BusInterfaces.ElementAt(k))
                    { IsSerialRs485Controller = true });
                  IsSerialRs485Controller = true;

                  break;
                }
              }
            }
          }
        }
      }
    }

    public ObservableCollection<ControllerTypeViewModel> AttachedDevices
    {
      get { return _attachedDevices; }
    }

    public string Manufacturer
    {
      get { return _manufacturer; }
    }
    public ControllerTypeViewModel Parent
    {
      get { return _parent; }
    }
    public string DisplayName
    {
      get { return _displayName; }
    }

    /// <summary>
    /// Looked up on every read through DeviceIconProvider, which caches per type name and falls
    /// back to its DefaultImage, possibly null, when loading fails.
    /// </summary>
    public BitmapImage DeviceImage
    {
      get
      {
        return DeviceIconProvider.GetIcon(DeviceType.Name);
      }
    }

    public ISystemDeviceType DeviceType
    {
      get { return _deviceType; }
    }

    public bool IsVisible
    {
      get { return _isVisible; }
      set
      {
        // Notifies only on a real change, so assigning the same value again does not refresh
        // bindings.
        if (_isVisible != value)
        {
          _isVisible = value;
          OnPropertyChanged("IsVisible");
        }
      }
    }

    public bool IsSelected
    {
      get { return _isSelected; }
      set
      {
        // Same change-only notification as IsVisible.
        if (_isSelected != value)
        {
          _isSelected = value;
          OnPropertyChanged("IsSelected");
        }
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;



    /// <summary>
    /// CallerMemberName supplies the property name when none is passed; the setters in this class
    /// pass it explicitly.
    /// </summary>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public DragDropEffects GetDragEffects()
    {
      // Only the copy effect is offered when a device type is dragged.
      return DragDropEffects.Copy;
    }

    public object GetData()
    {
      // A drop target has to request the DragData.DeviceTypeData format to get this view model
      // back.
      return new DataObject(DragData.DeviceTypeData, this);
    }


    private void AddDummyControllerToShow(object obj)
    {
      // Delegates to the parent tree view model with this type and a null second argument.
      _parentTreeViewModel.AddDummyControllerToShow(this, null);
    }
  }
}
