/*
 * Presents one managed device as a node in the controllers tree and keeps the node's name, online
 * and availability flags in step with the device while the node is active. The constructor
 * classifies the device by its first matching eBus, SymplTrace or serial RS-485 bus interface, and
 * those flags decide which drops the node accepts. Activate hooks device events and cascades to
 * expanded children, while Deactivate and Dispose release them across all children. Device
 * notifications are queued onto the dispatcher, may link a live identifier to a matching show
 * interface, and are then re-raised. Accepted drops are handed to the parent tree view model to
 * replace, add or move devices.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Media.Imaging;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Description;
using Torverex.Devices.Interfaces.EBus.Topology;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.Devices.Interfaces.Serial.Topology;
using Torverex.Devices.Interfaces.SymplTrace.Topology;
using Sympholight.Commands;
using Sympholight.Common;
using Sympholight.Common.Behaviors;
using SympholightCore;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
	public partial class NetworkDeviceViewModel : TreeItemViewModel, IDragSource, IDropTarget, IDisposable
	{
		/// <summary>
		/// Set by Activate and cleared by Deactivate, so device events are hooked at most once per
		/// activation and are only unhooked if they were hooked.
		/// </summary>
		private bool _isActive;

		private bool _isAvailable;
		private bool _isOnline;
		private bool _hasWebInterface;
		/// <summary>
		/// Drag feedback for the view: null when nothing is being dragged over the node, true or
		/// false once GetDropEffects has judged the dragged data.
		/// </summary>
		private bool? _canMerge;

		/// <summary>
		/// Used to undo edit of this item, when editing directly in the view
		/// </summary>
		private string _displayNameBeforeEdit;

		/// <summary>
		/// True for attached devices and for nodes built with the parameterless constructor; such
		/// nodes never accept a dropped controller type.
		/// </summary>
		private readonly bool _isDevice;
		private readonly bool _isEbus;
		private readonly bool _isSymplTrace;
		private readonly bool _isSerialRs485;
		/// <summary>
		/// Bus interface type found by the constructor; it stays null when no interface matches any
		/// of the three families, and then all three controller flags stay false.
		/// </summary>
		private readonly IBusInterfaceType _type;

		private bool _isDisposed;

		private ControllersInProjectTreeVm _parentViewModel;

		private readonly IManagedDevice _managedDevice;

		/// <summary>
		///     Called whenever a notification from the physical device has occurred.
		/// </summary>
		public event EventHandler DeviceNotificationOccurred;

		public NetworkDeviceViewModel(IManagedDevice device, TreeItemViewModel parent, IDispatcherWrapper dispatcherWrapper = null, bool isAttachedDevice = false) : base(parent, dispatcherWrapper)
		{
			// A managed device is required here, and its notifications start disabled; only
			// selection in identify mode turns them on (see OnIsSelectedChanged).
			_managedDevice = device ?? throw new ArgumentNullException();
			ManagedDevice.IsDeviceNotificationEnabled = false;
			_isDevice = isAttachedDevice;
			// Attached devices are classified by their endpoint or SymplTrace slave interface,
			// other devices by their master interface. Interfaces are scanned in order and the
			// first match ends the loop, so at most one flag is set; a device listing a serial
			// master before an eBus master counts as serial only.
			if (isAttachedDevice)
				for (var i = 0; i < DeviceType.BusInterfaces.Count(); i++)
				{
					if (DeviceType.BusInterfaces.ElementAt(i).Type.Equals(EBusBus.EndpointRole.InterfaceType))
					{
						_isEbus = true;
						_type = EBusEndpointBusInterface.Type;
						break;
					}

					if (DeviceType.BusInterfaces.ElementAt(i).Type.Equals(SymplTraceSensorBus.SlaveBusInterfaceType))
					{
						_isSymplTrace = true;
						_type = SymplTraceSensorBus.SlaveBusInterfaceType;
						break;
					}

					if (DeviceType.BusInterfaces.ElementAt(i).Type.Equals(SerialRs485Bus.EndpointRole.InterfaceType))
					{
						_isSerialRs485 = true;
						_type = SerialRs485EndpointBusInterface.Type;
						break;
					}
				}
			else
				for (var i = 0; i < DeviceType.BusInterfaces.Count(); i++)
				{
					if (DeviceType.BusInterfaces.ElementAt(i).Type.Equals(EBusBus.MasterRole.InterfaceType))
					{
						_isEbus = true;
						_type = EBusMasterBusInterface.Type;
						break;
					}

					if (DeviceType.BusInterfaces.ElementAt(i).Type.Equals(SymplTraceSensorBus.MasterBusInterfaceType))
					{
						_isSymplTrace = true;
						_type = SymplTraceSensorBus.MasterBusInterfaceType;
						break;
					}

					if (DeviceType.BusInterfaces.ElementAt(i).Type.Equals(SerialRs485Bus.MasterRole.InterfaceType))
					{
						_isSerialRs485 = true;
						_type = SerialRs485MasterBusInterface.Type;
						break;
					}
				}
		}

		/// <summary>
		/// Builds a node without a managed device, as the virtual root uses; ActivateInternal and
		/// DeactivateInternal skip all event wiring for it because ManagedDevice is null.
		/// </summary>
		public NetworkDeviceViewModel(IDispatcherWrapper dispatcherWrapper = null) : base(null, dispatcherWrapper) => _isDevice = true;

		public IBusInterfaceType BusInterfaceType => _type;

		public bool IsEbusController => _isEbus;

		public bool IsSymplTraceController => _isSymplTrace;

		public bool IsSerialRs485Controller => _isSerialRs485;

		public BitmapImage DeviceImage => DeviceIconProvider.GetIcon(DeviceType.Name);

		public ISystemDeviceType DeviceType => ManagedDevice?.DeviceType;

		public ControllersInProjectTreeVm ParentViewModel
		{
			get => _parentViewModel;
			set => _parentViewModel = value;
		}

		public bool IsAvailable
		{
			get => _isAvailable;
			private set => SetPropertyAsync(ref _isAvailable, value, nameof(IsAvailable));
		}

		public bool IsOnline
		{
			get => _isOnline;
			private set => SetPropertyAsync(ref _isOnline, value, nameof(IsOnline));
		}

		public bool HasWebInterface
		{
			get => _hasWebInterface;
			private set => SetPropertyAsync(ref _hasWebInterface, value, nameof(HasWebInterface));
		}

		public bool? CanMerge
		{
			get => _canMerge;
			protected set => SetPropertyAsync(ref _canMerge, value, nameof(CanMerge));
		}

		internal IManagedDevice ManagedDevice => _managedDevice;

		#region public functions

		/// <summary>
		/// Children are activated only when this node is expanded; otherwise LoadChildren activates
		/// them later. Every child must be a NetworkDeviceViewModel or the cast throws.
		/// </summary>
		public void Activate()
		{
			if (!_isActive)
			{
				ActivateInternal();
				if (IsExpanded)
				{
					foreach (var child in Children)
					{
						((NetworkDeviceViewModel)child).Activate();
					}
				}

				_isActive = true;
			}
		}

		/// <summary>
		/// Unlike Activate, this walks all children regardless of expansion, so children activated
		/// through LoadChildren are released too.
		/// </summary>
		public void Deactivate()
		{
			if (_isActive)
			{
				DeactivateInternal();
				foreach (var child in Children)
				{
					((NetworkDeviceViewModel)child).Deactivate();
				}

				_isActive = false;
			}
		}

		/// <summary>
		/// Each value is copied from the device before its change event is hooked, so the node
		/// starts from current state and then follows updates.
		/// </summary>
		protected virtual void ActivateInternal()
		{
			if (ManagedDevice != null)
			{
				DisplayName = ManagedDevice.DisplayName;
				ManagedDevice.DisplayNameChanged += OnDisplayNameChanged;
				IsOnline = ManagedDevice.IsOnline;
				ManagedDevice.IsOnlineChanged += OnIsOnlineChanged;
				IsAvailable = ManagedDevice.IsAvailable;
				ManagedDevice.IsAvailableChanged += OnIsAvailableChanged;
				UpdateLiveDevice();
				ManagedDevice.LiveDeviceChanged += OnLiveDeviceChanged;
				ManagedDevice.DeviceNotificationOccurred += OnDeviceNotificationOccurred;
			}
		}

		/// <summary>
		/// Items without a managed device were never subscribed, so there is nothing to
		/// unsubscribe for them.
		/// </summary>
		protected virtual void DeactivateInternal()
		{
			if (ManagedDevice == null)
				return;
			// Must detach exactly the handlers attached in ActivateInternal; otherwise the device
			// would keep updating this node after deactivation.
			ManagedDevice.DisplayNameChanged -= OnDisplayNameChanged;
			ManagedDevice.IsOnlineChanged -= OnIsOnlineChanged;
			ManagedDevice.IsAvailableChanged -= OnIsAvailableChanged;
			ManagedDevice.LiveDeviceChanged -= OnLiveDeviceChanged;
			ManagedDevice.DeviceNotificationOccurred -= OnDeviceNotificationOccurred;
		}

		/// <summary>
		///     Forces loading of all the tree item's children so the full hierarchy is known in the ViewModel.
		/// </summary>
		protected override void LoadChildren()
		{
			// Activating each child makes it read its device state and hook its events, so the
			// hierarchy below this node is populated.
			foreach (var child in Children)
			{
				((NetworkDeviceViewModel)child).Activate();
			}
		}

		protected override void OnIsEditingChanged(bool oldValue, bool newValue)
		{
			if (newValue)
			{
				// starting edit
				_displayNameBeforeEdit = DisplayName;
			}
			else
			{
				// Ending an edit records a rename from the name captured at the start of the edit
				// to the current DisplayName, which makes the rename undoable; this needs
				// ParentViewModel to be set.
				ParentViewModel.UndoRedoManager.RecordCommand(new RenameDeviceCommand(ManagedDevice, _displayNameBeforeEdit, DisplayName, ParentViewModel.SystemModel, ParentViewModel.DevicesManager));
			}

			base.OnIsEditingChanged(oldValue, newValue);
		}

		#endregion

		#region private functions

		private void OnDeviceNotificationOccurred(object sender, EventArgs e)
		{
			// Handling is queued on the dispatcher so it runs where the view model's properties
			// are used, whichever thread raised the device event.
			DispatcherWrapper.InvokeAsync(OnDeviceNotificationOccurred);
		}

		private void OnDisplayNameChanged(object sender, ValueChangedEventArgs<string> e)
		{
			DisplayName = ManagedDevice.DisplayName;
		}

		private void OnIsAvailableChanged(object sender, EventArgs e)
		{
			IsAvailable = ManagedDevice.IsAvailable;
			// Subclass hook after the flag is updated; the old value passed is the negation of the
			// value read back from IsAvailable.
			OnIsAvailableChanged(IsAvailable == false, IsAvailable);
		}

		private void OnIsOnlineChanged(object sender, EventArgs e)
		{
			IsOnline = ManagedDevice.IsOnline;
		}

		private void OnLiveDeviceChanged(object sender, ValueChangedEventArgs<ILiveDevice> e)
		{
			UpdateLiveDevice();
		}

		protected virtual void OnIsAvailableChanged(bool oldValue, bool newValue)
		{
		}

		private void OnDeviceNotificationOccurred()
		{
			// Linking runs only when the parent enables interface linking and this device is not
			// yet in the show; otherwise the notification is just re-raised.
			if (ParentViewModel != null && ParentViewModel.IsLinkInterfacesEnabled && !ManagedDevice.IsShowElement)
			{
				var liveDevice = ManagedDevice.LiveDevice;
				if (liveDevice == null) return;

				// Candidates are show interfaces not yet bound to a live device and of exactly
				// this device's type.
				var devices = ParentViewModel.DevicesManager.GetInterfaces().Where(d => d.IsShowElement && d.LiveDevice == null && d.DeviceType == ManagedDevice.DeviceType).ToList();
				// With exactly one candidate, the live identifier is written onto it: a MAC
				// address onto its Ethernet interface or a GUID onto its Sympl interface. With
				// none or several candidates, for example two unbound controllers of this type, or
				// with another kind of live device, this device is added to the show under a fresh
				// GUID.
				if (devices.Count == 1)
				{
					if (liveDevice is ILiveENetInterface<PhysicalAddress> liveDeviceENet)
						((IManagedDevice)devices[0]).SystemDevice.FindSoleInterface(EthernetBusInterface.Type)?.SetAttributeValue(EthernetBusInterface.AttributeMac, liveDeviceENet.Identifier);
					else if (liveDevice is ILiveENetInterface<Guid> liveDeviceSympl)
						((IManagedDevice)devices[0]).SystemDevice.FindSoleInterface(SymplBusInterface.Type)?.SetAttributeValue(SymplBusInterface.AttributeUniqueId, liveDeviceSympl.Identifier);
					else
						ManagedDevice.AddToShow(Guid.NewGuid());
				}
				else
				{
					ManagedDevice.AddToShow(Guid.NewGuid());
				}
			}

			// Raised in every case, after any linking, so listeners see the updated state.
			DeviceNotificationOccurred?.Invoke(this, EventArgs.Empty);
		}

		// ReSharper disable once MemberCanBeProtected.Global
		public virtual DragDropEffects GetDragEffects() => DragDropEffects.Move;

		protected override void OnIsSelectedChanged(bool isSelected)
		{
			if (ParentViewModel != null && ParentViewModel.IsIdentifyEnabled)
			{
				// In identify mode, notifications follow selection: selecting enables them and
				// deselecting disables them. Outside identify mode the flag is left as it is.
				ManagedDevice.IsDeviceNotificationEnabled = isSelected;
			}
		}

		public object GetData()
		{
			// The data format tells drop targets where the drag started; both formats carry this
			// node as AvailableDevice.
			if (ManagedDevice.SystemDevice == null)
			{
				// The device is in the available controllers list
				return new DataObject(DragData.AvailableItemData, new DragData {AvailableDevice = this});
			}

			// The device is in the show devices list
			return new DataObject(DragData.InShowItemData, new DragData {AvailableDevice = this});
		}

		/// <summary>
		/// Always reports Move, and acceptance is signalled only through CanMerge. Checked in
		/// order: a single available device of the same type; a controller type template on a bus
		/// family this node shares, if this node is not an attached device; or another show node
		/// that has the same type or is an attached device on a shared bus family.
		/// </summary>
		public virtual DragDropEffects GetDropEffects(IDataObject data)
		{
			if (data.GetData(DragData.AvailableItemData) is DragData availableData && availableData.AvailableDevice != null && availableData.SelectedItems != null && availableData.SelectedItems.Count == 1 && availableData.AvailableDevice.DeviceType == DeviceType)
			{
				CanMerge = true;
			}
			else if (data.GetData(DragData.DeviceTypeData) is ControllerTypeViewModel deviceTypeVm && deviceTypeVm.Parent != null && _isDevice == false && ((IsEbusController && deviceTypeVm.IsEbusController) || (IsSymplTraceController && deviceTypeVm.IsSymplTraceController) || (IsSerialRs485Controller && deviceTypeVm.IsSerialRs485Controller)))
			{
				CanMerge = true;
			}
			else if (data.GetData(DragData.InShowItemData) is DragData controllerViewModelFromShowDevice && controllerViewModelFromShowDevice.AvailableDevice != null && controllerViewModelFromShowDevice.AvailableDevice != this)
			{
				// A show node of the same type can replace this one; otherwise only an attached
				// device sharing a bus family is accepted, such as an eBus attached device dropped
				// onto an eBus master.
				if (controllerViewModelFromShowDevice.AvailableDevice.DeviceType == DeviceType)
				{
					CanMerge = true;
				}
				else if (controllerViewModelFromShowDevice.AvailableDevice is AttachedDeviceViewModel && ((IsEbusController && controllerViewModelFromShowDevice.AvailableDevice.IsEbusController) || (IsSymplTraceController && controllerViewModelFromShowDevice.AvailableDevice.IsSymplTraceController) || (IsSerialRs485Controller && controllerViewModelFromShowDevice.AvailableDevice.IsSerialRs485Controller)))
				{
					CanMerge = true;
				}
				else
				{
					CanMerge = false;
				}
			}
			else
			{
				CanMerge = false;
			}

			return DragDropEffects.Move;
		}

		/// <summary>
		/// Returns the drag feedback to neutral once the drag leaves the node.
		/// </summary>
		public void RemoveDropEffects() => CanMerge = null;

		public virtual bool Drop(IDataObject data)
		{
			// Feedback is cleared first because the drag ends here whatever the outcome; true is
			// returned only when a replace or a dummy-controller add is handed to the parent.
			CanMerge = null;
			if (data.GetData(DragData.AvailableItemData) is DragData availableData && availableData.AvailableDevice != null && availableData.SelectedItems != null && availableData.SelectedItems.Count == 1 && availableData.AvailableDevice.DeviceType == DeviceType)
			{
				ParentViewModel?.ReplaceDevice(availableData.AvailableDevice, this);
				return true;
			}

			// GetData yields null when the format is absent, so the null-conditional below turns a
			// missing controller type into no match.
			var deviceTypeVm = (ControllerTypeViewModel)data.GetData(DragData.DeviceTypeData);
			if (deviceTypeVm?.Parent != null && _isDevice == false && ((deviceTypeVm.IsEbusController && IsEbusController) || (deviceTypeVm.IsSymplTraceController && IsSymplTraceController) || (deviceTypeVm.IsSerialRs485Controller && IsSerialRs485Controller)))
			{
				ParentViewModel?.AddDummyControllerToShow(deviceTypeVm, this);
				return true;
			}

			if (data.GetData(DragData.InShowItemData) is DragData controllerViewModelFromShowDevice && controllerViewModelFromShowDevice.AvailableDevice != null && controllerViewModelFromShowDevice.AvailableDevice != this)
			{
				// A show node of the same type replaces this one; otherwise an attached device on
				// this node's eBus or SymplTrace family is handed to the parent to move onto this
				// node.
				if (controllerViewModelFromShowDevice.AvailableDevice.DeviceType == DeviceType)
				{
					ParentViewModel?.ReplaceDevice(controllerViewModelFromShowDevice.AvailableDevice, this);
					return true;
				}

				if (controllerViewModelFromShowDevice.AvailableDevice is AttachedDeviceViewModel && ((IsEbusController && controllerViewModelFromShowDevice.AvailableDevice.IsEbusController) || (IsSymplTraceController && controllerViewModelFromShowDevice.AvailableDevice.IsSymplTraceController)))
				{
					ParentViewModel.MoveAttachedDevice(controllerViewModelFromShowDevice.AvailableDevice as AttachedDeviceViewModel, this);
				}
			}

			return false;
		}

		#endregion

		#region IDisposible Members

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool isDisposing)
		{
			// Calls after the first return here, so events are released only once.
			if (_isDisposed)
				return;

			_isDisposed = true;

			if (isDisposing)
			{
				Deactivate();
			}
		}

		#endregion
	}
}
