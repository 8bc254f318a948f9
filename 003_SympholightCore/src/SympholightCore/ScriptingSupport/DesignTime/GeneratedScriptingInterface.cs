/*
 * Design-time support types for the workflow model. DesignTimeObserver marks the model as loading
 * between PrepareModelChange and Resynchronize, and makes sure an empty model gets a "TabMain"
 * tab. Block_Switch_Base reacts to its WrapInBase property: turning it on adds an interchangeable
 * port and forces input data ports to Active, and turning it off restores the modes it recorded,
 * falling back to Passive. FunctionalInterfaceBlock<FI> finds the managed device whose system
 * device ID matches a GUID string. It then tracks the repository's interface for that device and
 * forwards device, interface and connection events to virtual hooks. The remaining classes are
 * typed property wrappers that only call their base constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Base.Data;
using Torverex.Base.Persistence;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces;
using Torverex.Scripting.Compatibility;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.ScriptingSupport.DesignTime
{
	/// <summary>
	/// Has no members of its own; it only groups the nested design-time types.
	/// </summary>
	internal static class GeneratedScriptingInterface
	{
		/// <summary>
		/// Receives model-change callbacks. The model's NewShowIsLoading flag is set true in
		/// PrepareModelChange and back to false in Resynchronize, so it stays true for the whole
		/// change in between.
		/// </summary>
		internal class DesignTimeObserver : IModelObserver
		{
			readonly IDesignTimeWorkflowModel _model;

			readonly WorkflowScheduler _scheduler;

			public DesignTimeObserver(
			  IDesignTimeWorkflowModel model,
			  WorkflowScheduler scheduler) {
				this._model = model;
				this._scheduler = scheduler;
			}

			public event EventHandler NewShowIsLoading;

			public event EventHandler ResynchronizeCompleted;

			public void BeforePrepareModelChange() {
			}

			public void PrepareModelChange() {
				_model.NewShowIsLoading = true;
				// The flag is set before the event is raised, so handlers already see the model as
				// loading.
				NewShowIsLoading?.Invoke(this, EventArgs.Empty);
			}

			public bool Resynchronize() {
				_model.NewShowIsLoading = false;
				// A model that comes out of a resync with no tabs gets one tab named TabMain,
				// which becomes the current tab. If tabs already exist, CurrentTab is left as it
				// is.
				if(_model.TabList.Count == 0) {
					_model.CreateTab("TabMain");
					_model.CurrentTab = _model.GetTab("TabMain");
				}
				// Raised after the default tab is created, so handlers can rely on a tab existing
				// when the model started empty.
				ResynchronizeCompleted?.Invoke(this, EventArgs.Empty);
				return true;
			}

			public bool PrepareSaveToStream() {
				// Saving is never vetoed here.
				return true;
			}

			public void NotifySaveToStreamCompleted() {
			}

			public void NotifyResynchronizeCompleted() {
			}
		}

		internal sealed class DesignTimeDataPort : Workflow.Model.DesignTimeDataPort, IDestinationDataPortProxies
		{
			public DesignTimeDataPort(
			  DataPortDescriptor descriptor,
			  IDesignTimeBlock owningBlock)
			  : base(descriptor, owningBlock) {
				// Runs after the base constructor. A descriptor with zero data types, or with two
				// or more, throws ArgumentException, so every instance carries exactly one data
				// type.
				if(descriptor.DataTypes.Length != 1)
					throw new ArgumentException("One data type expected.");
			}
		}

		/// <summary>
		/// Switch block that can be wrapped through its WrapInBase bool property. Wrapping adds the
		/// interchangeable port and sets each input data port, and each port held by an
		/// interchangeable input, to Active. Unwrapping removes that port and puts the recorded
		/// modes back.
		/// </summary>
		internal class Block_Switch_Base : DesignTimeBlock
		{
			readonly string _interchangableBlockId;
			/// <summary>
			/// Maps input data ports to the mode they had before wrapping. The collection-change
			/// handlers and the wrap step fill it. On unwrap a port with no entry gets Passive.
			/// </summary>
			readonly Dictionary<IDesignTimeDataPort, PortMode> _wrappedInterchangableDataPorts = new Dictionary<IDesignTimeDataPort, PortMode>();

			public Block_Switch_Base(
			  IDesignTimeWorkflowModel parentModel,
			  IBlockType blockType,
			  double posx,
			  double posy,
			  Guid id,
			  Guid tabModelId,
			  WorkflowScheduleModes scheduleMode,
			  Guid targetTabId,
			  string interchangableBlockId = null)
			  : base(parentModel, blockType, posx, posy, id, tabModelId, scheduleMode, targetTabId)
			{
				_interchangableBlockId = interchangableBlockId;
				// Both subscriptions are undone in OnDestroy, so a destroyed block stops reacting
				// to port and input changes.
				PortsChanged += PortsChangedHandler;
				InterchangeableInputsChanged += InterchangableInputChangeHandler;
			}

			public Block_Switch_Base(
			  IDesignTimeWorkflowModel parentModel,
			  IBlockType blockType,
			  string name,
			  double posx,
			  double posy,
			  Guid id,
			  Guid tabModelId,
			  WorkflowScheduleModes scheduleMode,
			  Guid targetTabId,
			  string interchangableBlockId = null)
			  : base(parentModel, blockType, name, posx, posy, id, tabModelId, scheduleMode, targetTabId)
			{
				_interchangableBlockId = interchangableBlockId;
				PortsChanged += PortsChangedHandler;
				InterchangeableInputsChanged += InterchangableInputChangeHandler;
			}

			protected override void OnDestroy() {
				// The map is cleared before base teardown so it no longer holds references to the
				// block's ports.
				_wrappedInterchangableDataPorts.Clear();
				PortsChanged -= PortsChangedHandler;
				InterchangeableInputsChanged -= InterchangableInputChangeHandler;
				base.OnDestroy();
			}

			protected override void OnPropertyChanged(IDesignTimeBlockProperty property) {
				var descriptor = SwitchBlockDescriptors.WrapInBase;
				// Changes to every other property are ignored, and the check is by descriptor
				// identity, not by name.
				if(!ReferenceEquals(property.Descriptor, descriptor))
					return;
				if(((DesignTimeBlockProperty<bool>)property).Value) {
					// The port is added only if it is missing. A repeated true therefore creates
					// no second port, and in that case no modes are recorded or changed.
					if(GetPort(SwitchBlockDescriptors.InterchangeablePort) == null) {
						var ports = CreateDesignTimePorts(new IPortDescriptor[] { SwitchBlockDescriptors.InterchangeablePort });
						if(ports != null) {
							// The name passed to the constructor wins; with a null name the
							// descriptor's own display name is used.
							ports[0].DisplayName = _interchangableBlockId ?? SwitchBlockDescriptors.InterchangeablePort.DisplayName;
							AddPorts(ports);
							foreach(var port in Ports) {
								// The test keeps ports whose Direction includes the In flag and
								// skips output-only ports and non-data ports.
								if(!(port is IDesignTimeDataPort dataPort) || (dataPort.Direction & PortDirection.In) != PortDirection.In)
									continue;
								// The previous mode is stored before Active is forced. For
								// example, a Passive port is stored as Passive, set to Active, and
								// gets Passive back when WrapInBase turns false.
								_wrappedInterchangableDataPorts[dataPort] = dataPort.CurrentPortMode;
								dataPort.CurrentPortMode = PortMode.Active;
							}

							// Only interchangeable inputs that currently hold a data port as
							// content are wrapped; other content types are skipped.
							foreach(var input in InterchangeableInputs) {
								if(input.CurrentContentType != InterchangeableInputType.Port)
									continue;
								if(!(input.CurrentContent is IDesignTimeDataPort currentContent))
									continue;
								_wrappedInterchangableDataPorts[currentContent] = currentContent.CurrentPortMode;
								currentContent.CurrentPortMode = PortMode.Active;
							}

							return;
						}
					}
				}
				else {
					// Unwrap path: the interchangeable port is removed first, then each input port
					// gets its stored mode back. Entries stay in the map and are overwritten on
					// the next wrap.
					RemovePorts(new IDesignTimePort[] { GetPort(SwitchBlockDescriptors.InterchangeablePort) });
					foreach(var port in Ports) {
						if(!(port is IDesignTimeDataPort dataPort) || (dataPort.Direction & PortDirection.In) != PortDirection.In)
							continue;
						if(!_wrappedInterchangableDataPorts.TryGetValue(dataPort, out var portMode))
							portMode = PortMode.Passive;
						dataPort.CurrentPortMode = portMode;
					}

					foreach(var input in InterchangeableInputs) {
						if(input.CurrentContentType != InterchangeableInputType.Port)
							continue;
						if(!(input.CurrentContent is IDesignTimeDataPort currentContent))
							continue;
						if(!_wrappedInterchangableDataPorts.TryGetValue(currentContent, out var portMode))
							portMode = PortMode.Passive;
						currentContent.CurrentPortMode = portMode;
					}
				}
			}

			protected override void OnInterchangeableInputTypeIsChanging(
			  IDesignTimeInterchangeableInput interchangeableInput,
			  object newValue) {
				// Runs before an input's content changes. It drops the outgoing port's stored mode
				// so the old port is not restored later.
				if(interchangeableInput.CurrentContentType != InterchangeableInputType.Port)
					return;
				if(!(interchangeableInput.CurrentContent is IDesignTimeDataPort currentContent))
					return;
				_wrappedInterchangableDataPorts.Remove(currentContent);
			}

			protected override void OnInterchangeableInputTypeChanged(
			  IDesignTimeInterchangeableInput interchangeableInput,
			  IInterchangeableInputContent oldContent) {
				if(interchangeableInput.CurrentContentType != InterchangeableInputType.Port)
					return;
				if(!(interchangeableInput.CurrentContent is IDesignTimeDataPort currentContent))
					return;
				// The new content port's current mode is recorded, then the port follows the wrap
				// state: Active when WrapInBase is true, Passive otherwise.
				_wrappedInterchangableDataPorts[currentContent] = currentContent.CurrentPortMode;
				currentContent.CurrentPortMode = GetPropertyValue(SwitchBlockDescriptors.WrapInBase) ? PortMode.Active : PortMode.Passive;
			}

			/// <summary>
			/// Keeps the map in step with the interchangeable input collection. On Add it records
			/// the mode of each new data-port content, and on Remove it forgets the removed ones.
			/// Move, Reset and other actions are ignored.
			/// </summary>
			void InterchangableInputChangeHandler(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
				switch(e.Action) {
					case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
						foreach(var designTimeInterchangeableInput in e.NewItems.OfType<IDesignTimeInterchangeableInput>()) {
							if(!(designTimeInterchangeableInput.CurrentContent is IDesignTimeDataPort currentContent))
								continue;
							_wrappedInterchangableDataPorts[currentContent] = currentContent.CurrentPortMode;
						}

						break;
					case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
						foreach(var designTimeInterchangeableInput in e.OldItems.OfType<IDesignTimeInterchangeableInput>()) {
							if(!(designTimeInterchangeableInput.CurrentContent is IDesignTimeDataPort currentContent))
								continue;
							_wrappedInterchangableDataPorts.Remove(currentContent);
						}

						break;
					case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
						// On Replace, new contents already in the map keep their recorded mode
						// instead of taking the current one.
						foreach(var designTimeInterchangeableInput in e.NewItems.OfType<IDesignTimeInterchangeableInput>()) {
							if(!(designTimeInterchangeableInput.CurrentContent is IDesignTimeDataPort currentContent) || _wrappedInterchangableDataPorts.ContainsKey(currentContent))
								continue;
							_wrappedInterchangableDataPorts[currentContent] = currentContent.CurrentPortMode;
						}

						foreach(var designTimeInterchangeableInput in e.OldItems.OfType<IDesignTimeInterchangeableInput>()) {
							// An input that appears in both the old and the new list keeps its
							// entry; only inputs that really leave have their port forgotten.
							if(!(designTimeInterchangeableInput.CurrentContent is IDesignTimeDataPort currentContent) || e.NewItems.Contains(designTimeInterchangeableInput))
								continue;
							_wrappedInterchangableDataPorts.Remove(currentContent);
						}

						break;
				}
			}

			/// <summary>
			/// Works the same way for the block's own ports, limited to data ports whose Direction
			/// includes the In flag.
			/// </summary>
			void PortsChangedHandler(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
				switch(e.Action) {
					case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
						foreach(var iodataPort in e.NewItems.OfType<IDesignTimeDataPort>()) {
							if((iodataPort.Direction & PortDirection.In) != PortDirection.In)
								continue;
							_wrappedInterchangableDataPorts[iodataPort] = iodataPort.CurrentPortMode;
						}

						break;
					case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
						foreach(var iodataPort in e.OldItems.OfType<IDesignTimeDataPort>()) {
							if((iodataPort.Direction & PortDirection.In) != PortDirection.In)
								continue;
							_wrappedInterchangableDataPorts.Remove(iodataPort);
						}

						break;
					case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
						foreach(var iodataPort in e.NewItems.OfType<IDesignTimeDataPort>()) {
							// The check avoids overwriting a recorded mode with one that may
							// already have been forced to Active while wrapped.
							if((iodataPort.Direction & PortDirection.In) != PortDirection.In || _wrappedInterchangableDataPorts.ContainsKey(iodataPort))
								continue;
							_wrappedInterchangableDataPorts[iodataPort] = iodataPort.CurrentPortMode;
						}

						foreach(var iodataPort in e.OldItems.OfType<IDesignTimeDataPort>()) {
							if((iodataPort.Direction & PortDirection.In) != PortDirection.In || e.NewItems.Contains(iodataPort))
								continue;
							_wrappedInterchangableDataPorts.Remove(iodataPort);
						}

						break;
				}
			}
		}

		/// <summary>
		/// Closes the generic property type over float. This wrapper and the similar ones below
		/// only forward to the base constructor.
		/// </summary>
		internal sealed class DesignTimeBlockProperty_float : DesignTimeBlockProperty<float>
		{
			public DesignTimeBlockProperty_float(
			  BlockPropertyDescriptor<float, float> propertyDescriptor,
			  IDesignTimeBlock owningBlock,
			  float propertyValue)
			  : base(propertyDescriptor, owningBlock, propertyValue)
			{
			}
		}

		internal sealed class DesignTimeBlockProperty_HdrIntensity : DesignTimeBlockProperty<HdrIntensity>
		{
			public DesignTimeBlockProperty_HdrIntensity(
			  BlockPropertyDescriptor<HdrIntensity, HdrIntensity> propertyDescriptor,
			  IDesignTimeBlock owningBlock,
			  HdrIntensity propertyValue)
			  : base(propertyDescriptor, owningBlock, propertyValue)
			{
			}
		}

		internal sealed class DesignTimeBlockProperty_long : DesignTimeBlockProperty<long>
		{
			public DesignTimeBlockProperty_long(
			  BlockPropertyDescriptor<long, long> propertyDescriptor,
			  IDesignTimeBlock owningBlock,
			  long propertyValue)
			  : base(propertyDescriptor, owningBlock, propertyValue)
			{
			}
		}

		internal sealed class DesignTimeBlockProperty_int_Array : DesignTimeBlockProperty<int[]>
		{
			public DesignTimeBlockProperty_int_Array(
			  BlockPropertyDescriptor<int[], int[]> propertyDescriptor,
			  IDesignTimeBlock owningBlock,
			  int[] propertyValue)
			  : base(propertyDescriptor, owningBlock, propertyValue)
			{
			}
		}

		/// <summary>
		/// Block bound to a device and to its functional interface of type FI. LiveDevice is the
		/// managed device whose system device ID equals the GUID from the name or target id. The
		/// current interface is the one the repository reports for that same system device.
		/// Subclasses override the empty hooks to react.
		/// </summary>
		internal abstract class FunctionalInterfaceBlock<FI> : Workflow.Model.TargetBasedDesignTimeBlock where FI : IFunctionalInterface
		{
			protected readonly FunctionalInterfaceRepository<FI> _repository;

			protected readonly FunctionalInterfaceProvider _functionalInterfaceProvider;

			readonly DevicesManager _devicesManager;

			/// <summary>
			/// Stored as the base interface type and cast to FI when read through
			/// FunctionalInterface. It is null while no matching interface has been added or set.
			/// </summary>
			IFunctionalInterface _functionalInterface;

			IManagedDevice _liveDevice;

			protected FunctionalInterfaceBlock(
			  IDesignTimeWorkflowModel parentModel,
			  IBlockType blockType,
			  string name,
			  double posx,
			  double posy,
			  Guid id,
			  Guid tabModelId,
			  WorkflowScheduleModes scheduleMode,
			  Guid targetTabId,
			  DevicesManager devicesManager,
			  FunctionalInterfaceProvider functionalInterfaceProvider,
			  FunctionalInterfaceRepository<FI> repository)
			  : base(parentModel, blockType, name, posx, posy, id, tabModelId, scheduleMode, targetTabId)
			{
				// The checks run before any event subscription, so a constructor that throws
				// leaves no handlers on the repository.
				if(devicesManager == null)
					throw new ArgumentNullException(nameof(devicesManager));
				if(functionalInterfaceProvider == null)
					throw new ArgumentNullException(nameof(functionalInterfaceProvider));
				if(repository == null)
					throw new ArgumentNullException(nameof(repository));
				_devicesManager = devicesManager;
				_functionalInterfaceProvider = functionalInterfaceProvider;
				_repository = repository;
				// These handlers are removed in OnDestroy. Until then the repository's events keep
				// a reference to this block.
				_repository.InterfaceAdded += HandleFunctionalInterfaceAdded;
				_repository.InterfaceRemoved += HandleFunctionalInterfaceRemoved;
				var interfaces = devicesManager.GetInterfaces();
				// The name must parse as a GUID: new Guid throws for null or malformed text. The
				// LiveDevice setter calls the virtual OnLiveDeviceChanged here, so a subclass
				// override runs before the subclass constructor body.
				LiveDevice = FindLiveDevice(new Guid(name), new List<IManagedDevice>(interfaces));
			}

			protected FunctionalInterfaceBlock(
			  IDesignTimeWorkflowModel parentModel,
			  IBlockType blockType,
			  string name,
			  string targetId,
			  double posx,
			  double posy,
			  Guid id,
			  Guid tabModelId,
			  WorkflowScheduleModes scheduleMode,
			  Guid targetTabId,
			  DevicesManager devicesManager,
			  FunctionalInterfaceProvider functionalInterfaceProvider,
			  FunctionalInterfaceRepository<FI> repository)
			  : base(parentModel, blockType, name, targetId, posx, posy, id, tabModelId, scheduleMode, targetTabId)
			{
				if(devicesManager == null)
					throw new ArgumentNullException(nameof(devicesManager));
				if(functionalInterfaceProvider == null)
					throw new ArgumentNullException(nameof(functionalInterfaceProvider));
				if(repository == null)
					throw new ArgumentNullException(nameof(repository));
				_devicesManager = devicesManager;
				_functionalInterfaceProvider = functionalInterfaceProvider;
				_repository = repository;
				_repository.InterfaceAdded += HandleFunctionalInterfaceAdded;
				_repository.InterfaceRemoved += HandleFunctionalInterfaceRemoved;
				var managedDevices = devicesManager.GetInterfaces();
				// The lookup still uses name, not targetId, but here an empty or null name gives a
				// null LiveDevice instead of an exception.
				LiveDevice = string.IsNullOrEmpty(name) ? null : FindLiveDevice(new Guid(name), managedDevices);
			}

			public IManagedDevice LiveDevice {
				get => _liveDevice;
				// The setter moves the LiveDeviceChanged subscription from the old device to the
				// new one. It then calls OnLiveDeviceChanged(old, new) every time, even when both
				// are the same or both are null.
				private set {
					var managedDevice1 = _liveDevice;
					if(_liveDevice != null)
						_liveDevice.LiveDeviceChanged -= ManagedDeviceLiveDeviceChanged;
					_liveDevice = value;
					if(_liveDevice != null)
						_liveDevice.LiveDeviceChanged += ManagedDeviceLiveDeviceChanged;
					OnLiveDeviceChanged(managedDevice1, _liveDevice);
				}
			}

			protected FI FunctionalInterface {
				get => (FI)_functionalInterface;
			}

			protected virtual void OnLiveDeviceChanged(IManagedDevice oldDevice, IManagedDevice newDevice) {
			}

			/// <summary>
			/// Base teardown runs first. Then the block detaches from the connection event, the
			/// repository and the device; _liveDevice itself is not cleared.
			/// </summary>
			protected override void OnDestroy() {
				base.OnDestroy();
				if(_functionalInterface?.LiveInterface is IConnectionBasedLiveInterface functionalInterface1)
					functionalInterface1.IsConnectedChanged -= IsConnectedChangedHandler;
				_repository.InterfaceAdded -= HandleFunctionalInterfaceAdded;
				_repository.InterfaceRemoved -= HandleFunctionalInterfaceRemoved;
				if(_liveDevice != null)
					_liveDevice.LiveDeviceChanged -= ManagedDeviceLiveDeviceChanged;
			}

			/// <summary>
			/// Detaches from the old live interface, swaps in the new one and calls the change hook
			/// with old and new. It subscribes to the new connection event only after that, so the
			/// hook runs before connection changes are forwarded.
			/// </summary>
			protected void SetFunctionalInterface(FI newInterface) {
				if(_functionalInterface?.LiveInterface is IConnectionBasedLiveInterface functionalInterface1)
					functionalInterface1.IsConnectedChanged -= IsConnectedChangedHandler;
				var functionalInterface2 = FunctionalInterface;
				_functionalInterface = newInterface;
				OnFunctionalInterfaceChanged(functionalInterface2, newInterface);
				if(!(_functionalInterface?.LiveInterface is IConnectionBasedLiveInterface functionalInterface3))
					return;
				functionalInterface3.IsConnectedChanged += IsConnectedChangedHandler;
			}

			protected override void OnTargetIdChanged(string oldTargetId, string newTargetId) {
				base.OnTargetIdChanged(oldTargetId, newTargetId);
				// _devicesManager can be null only if this runs before the constructor body
				// assigns it; LiveDevice is then set to null. A non-empty target id that is not a
				// GUID throws.
				if(!string.IsNullOrEmpty(newTargetId) && _devicesManager != null) {
					var managedDevices = _devicesManager.GetInterfaces();
					var id = new Guid(newTargetId);
					LiveDevice = FindLiveDevice(id, new List<IManagedDevice>(managedDevices));
				}
				else
					LiveDevice = null;
			}

			protected virtual void OnFunctionalInterfaceChanged(FI oldInterface, FI newInterface) {
			}

			protected virtual void OnFunctionalInterfaceAdded(FI iface) {
			}

			protected virtual void OnFunctionalInterfaceInvalidatedInternal(FI iface) {
			}

			protected virtual void OnFunctionalInterfaceConnected(FI iface) {
			}

			protected virtual void OnFunctionalInterfaceDisconnected(FI iface) {
			}

			protected virtual void OnLiveDeviceInstanceChanged(ILiveDevice oldDevice, ILiveDevice newDevice) {
			}

			void ManagedDeviceLiveDeviceChanged(object sender, ValueChangedEventArgs<ILiveDevice> e) {
				OnLiveDeviceInstanceChanged(e.OldValue, e.NewValue);
			}

			void HandleFunctionalInterfaceAdded(object sender, ValueEventArgs<FI> e) {
				// Accepts only an interface whose Device is the very object held as
				// LiveDevice.SystemDevice; interfaces for other devices are ignored.
				if(!ReferenceEquals(LiveDevice?.SystemDevice, e.Value.Device))
					return;
				// Assigned directly, so OnFunctionalInterfaceChanged is not called.
				// OnFunctionalInterfaceAdded runs only when the live interface is
				// connection-based, because the method returns early otherwise.
				_functionalInterface = e.Value;
				if(!(_functionalInterface.LiveInterface is IConnectionBasedLiveInterface functionalInterface))
					return;
				functionalInterface.IsConnectedChanged += IsConnectedChangedHandler;
				OnFunctionalInterfaceAdded(FunctionalInterface);
			}

			void HandleFunctionalInterfaceRemoved(object sender, ValueEventArgs<FI> e) {
				// Only removal of the current interface matters. It is unsubscribed and cleared
				// before the invalidated hook receives the removed instance.
				if(!ReferenceEquals(e.Value, _functionalInterface))
					return;
				if(_functionalInterface?.LiveInterface is IConnectionBasedLiveInterface functionalInterface)
					functionalInterface.IsConnectedChanged -= IsConnectedChangedHandler;
				_functionalInterface = null;
				OnFunctionalInterfaceInvalidatedInternal(e.Value);
			}

			void IsConnectedChangedHandler(object sender, ValueChangedEventArgs<bool> e) {
				// The hooks receive the block's current interface, not the sender. A new value of
				// true maps to Connected and false maps to Disconnected.
				if(e.NewValue)
					OnFunctionalInterfaceConnected(FunctionalInterface);
				else
					OnFunctionalInterfaceDisconnected(FunctionalInterface);
			}

			/// <summary>
			/// Linear scan that returns the first device whose SystemDevice has the given ID,
			/// skipping devices without a SystemDevice. For example, with [A without a system
			/// device, B with ID X, C with ID X] and X, it returns B; with no match it returns
			/// null.
			/// </summary>
			static IManagedDevice FindLiveDevice(
			  Guid deviceId,
			  IReadOnlyList<IManagedDevice> managedDevices) {
				IManagedDevice managedDevice = null;
				for(var index = 0; index < managedDevices.Count; ++index) {
					var kernelDevice = managedDevices[index];
					if(kernelDevice.SystemDevice != null && kernelDevice.SystemDevice.ID == deviceId) {
						managedDevice = kernelDevice;
						break;
					}
				}

				return managedDevice;
			}
		}

		internal sealed class DesignTimeBlockProperty_Nullable_double : DesignTimeBlockProperty<double?>
		{
			public DesignTimeBlockProperty_Nullable_double(
			  BlockPropertyDescriptor<double?, double?> propertyDescriptor,
			  IDesignTimeBlock owningBlock,
			  double? propertyValue)
			  : base(propertyDescriptor, owningBlock, propertyValue)
			{
			}
		}

		internal sealed class DesignTimeBlockProperty_double : DesignTimeBlockProperty<double>
		{
			public DesignTimeBlockProperty_double(
			  BlockPropertyDescriptor<double, double> propertyDescriptor,
			  IDesignTimeBlock owningBlock,
			  double propertyValue)
			  : base(propertyDescriptor, owningBlock, propertyValue)
			{
			}
		}

		internal sealed class DesignTimeBlockProperty_int : DesignTimeBlockProperty<int>
		{
			public DesignTimeBlockProperty_int(
			  BlockPropertyDescriptor<int, int> propertyDescriptor,
			  IDesignTimeBlock owningBlock,
			  int propertyValue)
			  : base(propertyDescriptor, owningBlock, propertyValue)
			{
			}
		}

		internal sealed class DesignTimeBlockProperty_ProPhotoColor : DesignTimeBlockProperty<ProPhotoColor>
		{
			public DesignTimeBlockProperty_ProPhotoColor(
			  BlockPropertyDescriptor<ProPhotoColor, ProPhotoColor> propertyDescriptor,
			  IDesignTimeBlock owningBlock,
			  ProPhotoColor propertyValue)
			  : base(propertyDescriptor, owningBlock, propertyValue)
			{
			}
		}

		internal sealed class DesignTimeBlockProperty_SecureString : DesignTimeBlockProperty<System.Security.SecureString>
		{
			public DesignTimeBlockProperty_SecureString(
			  BlockPropertyDescriptor<System.Security.SecureString, System.Security.SecureString> propertyDescriptor,
			  IDesignTimeBlock owningBlock,
			  System.Security.SecureString propertyValue)
			  : base(propertyDescriptor, owningBlock, propertyValue)
			{
			}
		}

		internal sealed class DesignTimeBlockProperty_Serializable<Serializable> : DesignTimeBlockProperty<Serializable> where Serializable : ISerializableData
		{
			public DesignTimeBlockProperty_Serializable(
			  SerializableBlockPropertyDescriptor<Serializable> propertyDescriptor,
			  IDesignTimeBlock owningBlock,
			  Serializable propertyValue)
			  : base(propertyDescriptor, owningBlock, propertyValue)
			{
			}
		}

		internal sealed class DesignTimeBlockProperty_string : DesignTimeBlockProperty<string>
		{
			public DesignTimeBlockProperty_string(
			  BlockPropertyDescriptor<string, string> propertyDescriptor,
			  IDesignTimeBlock owningBlock,
			  string propertyValue)
			  : base(propertyDescriptor, owningBlock, propertyValue)
			{
			}
		}

		/// <summary>
		/// Unlike the other wrappers it is not sealed, and it takes a non-generic
		/// BlockPropertyDescriptor.
		/// </summary>
		internal class DesignTimeBlockProperty_ValueDescriptionPair<TPair> : DesignTimeBlockProperty<TPair> where TPair : ValueDescriptionPair
		{
			public DesignTimeBlockProperty_ValueDescriptionPair(
			  BlockPropertyDescriptor propertyDescriptor,
			  IDesignTimeBlock owningBlock,
			  TPair propertyValue)
			  : base(propertyDescriptor, owningBlock, propertyValue)
			{
			}
		}
	}
}
