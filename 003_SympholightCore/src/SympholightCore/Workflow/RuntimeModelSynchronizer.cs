/*
 * Keeps a runtime workflow model in step with a design-time model and sends runtime state back the
 * other way. Design-time events for blocks, ports, properties, interchangeable inputs and
 * connections are mirrored onto runtime blocks. Small forwarder objects copy runtime values,
 * prefixes, postfixes, calculation failures and block information onto the matching design-time
 * objects. Three dictionaries track those forwarders: one keyed by runtime block id, one by
 * runtime data port and one by design-time property, so each handler can later be detached from
 * the exact object it was attached to. Activation builds a runtime block for each design-time
 * block, deactivation tears them down, and the end of a silent update rebuilds the whole runtime
 * model. Most handlers throw ObjectDisposedException once the instance is disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using log4net;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow
{
	internal sealed class RuntimeModelSynchronizer : IDisposable
	{
		/// <summary>
		/// Source of all structural changes; every runtime block is created from, and named after,
		/// a block in this model.
		/// </summary>
		private readonly IDesignTimeWorkflowModel designTimeModel;

		/// <summary>
		/// Mirror that this class creates, updates and removes blocks, ports, properties and
		/// connections in.
		/// </summary>
		private readonly RuntimeWorkflowModel runtimeModel;

		/// <summary>
		/// Keyed by the runtime block id, which is the design-time block id because
		/// CreateRuntimeBlock passes dtBlock.Id to Create. RemoveRuntimeBlock reads this with the
		/// indexer, so any runtime block removed through it must have an entry here, or a
		/// KeyNotFoundException is thrown.
		/// </summary>
		private readonly Dictionary<Guid, BlockStateForwarder> blockForwarders = new Dictionary<Guid, BlockStateForwarder>();

		private readonly ILog log = LogManager.GetLogger(typeof(RuntimeModelSynchronizer));

		/// <summary>
		/// One forwarder per runtime data port. SubscribeRuntimePorts creates the forwarder, and
		/// UnsubscribeRuntimePorts detaches, removes and disposes it.
		/// </summary>
		private readonly Dictionary<RuntimeDataPort, DataPortForwarder> dataPortForwarders = new Dictionary<RuntimeDataPort, DataPortForwarder>();

		/// <summary>
		/// Pairs the runtime property a forwarder was attached to with that forwarder. The runtime
		/// property may be null when no runtime block or property existed at subscription time.
		/// UnsubscribeProperties uses the stored pair to remove the handlers from the right object.
		/// </summary>
		private readonly Dictionary<IDesignTimeBlockProperty, Tuple<RuntimeBlockProperty, PropertyForwarder>> propertyForwarders = new Dictionary<IDesignTimeBlockProperty, Tuple<RuntimeBlockProperty, PropertyForwarder>>();

		/// <summary>
		/// True only while OnSilentUpdateEnded replays the block list. During that time
		/// AddRuntimePort skips connections, which are added in a later pass.
		/// </summary>
		private bool isReloading = false;

		private bool disposed;

		/// <summary>
		/// Gates OnBlocksChanged; structural block events are ignored while this is false.
		/// </summary>
		private bool isActive;

		/// <summary>
		/// IsActive is cleared before Activate so that its guard lets the build run. BlocksChanged
		/// is subscribed even when activate is false, but OnBlocksChanged ignores events until
		/// Activate sets IsActive.
		/// </summary>
		public RuntimeModelSynchronizer(IDesignTimeWorkflowModel dtModel, RuntimeWorkflowModel rtModel, bool activate = true)
		{
			designTimeModel = dtModel;
			runtimeModel = rtModel;
			IsActive = false;
			if (activate)
			{
				Activate();
			}
			designTimeModel.BlocksChanged += OnBlocksChanged;
			designTimeModel.SilentUpdateEnded += OnSilentUpdateEnded;
		}

		/// <summary>
		/// Detaches the port forwarders first, then the block-level handlers, and only then removes
		/// the block from the runtime model. The handlers are removed through the stored forwarder
		/// instance because a delegate only matches when its target is the same object. A block can
		/// implement both scheduled interfaces, so each one is checked separately.
		/// </summary>
		private void RemoveRuntimeBlock(RuntimeBlock e)
		{
			UnsubscribeRuntimePorts((IList<RuntimePort>)e.Ports);
			BlockStateForwarder blockStateForwarder = blockForwarders[e.Id];
			blockForwarders.Remove(e.Id);
			e.CalculationFailedChanged -= blockStateForwarder.OnCalculationFailedChanged;
			e.BlockInformationChanged -= blockStateForwarder.OnBlockInformationChanged;
			if (e is IScheduledBlock ischeduledBlock)
			{
				ischeduledBlock.ScheduleCadenceUpdated -= blockStateForwarder.OnScheduleCadenceUpdated;
			}
			if (e is IScheduledTimeConditionBlock scheduledTimeConditionBlock)
			{
				scheduledTimeConditionBlock.ScheduleCadenceUpdated -= blockStateForwarder.OnScheduleCadenceUpdated;
			}
			runtimeModel.Remove(e);
		}

		/// <summary>
		/// Stops following the design-time block first. The runtime block may be absent, for
		/// example when CreateRuntimeBlock could not create it, and in that case nothing else
		/// happens.
		/// </summary>
		private void RemoveBlock(IDesignTimeBlock e)
		{
			UnsubscribeBlock(e);
			runtimeModel.Blocks.TryGetValue(e.Id, out RuntimeBlock runtimeBlock);
			if (runtimeBlock != null)
			{
				RemoveRuntimeBlock(runtimeBlock);
			}
		}

		/// <summary>
		/// Returns null when dtBlock is null or when the runtime model cannot create the block. The
		/// forwarder is registered and the ports are linked only for a created block. The notifier
		/// goes to Create, and the caller calls Notify once ports and properties are in place.
		/// </summary>
		private RuntimeBlock CreateRuntimeBlock(IDesignTimeBlock dtBlock, INotifyInitialized notifier)
		{
			if (dtBlock == null)
			{
				return null;
			}
			RuntimeBlock runtimeBlock = runtimeModel.Create(notifier, dtBlock.Type, dtBlock.Id, dtBlock.SecurityToken, dtBlock.ScheduleMode, dtBlock.CollaborationInstance);
			if (runtimeBlock == null)
			{
				log.DebugFormat("Could not instantiate runtime block {0} '{1}'.", dtBlock.Id, dtBlock.DisplayName);
			}
			else
			{
				runtimeBlock.DisplayName = dtBlock.DisplayName;
			}
			BlockStateForwarder blockStateForwarder = new BlockStateForwarder(dtBlock);
			if (runtimeBlock != null)
			{
				foreach (IDesignTimePort dtPort in dtBlock.Ports)
				{
					// Design-time ports with no runtime port of the same identifier are skipped by
					// the null-conditional call.
					RuntimePort runtimePort = runtimeBlock.GetPort(dtPort.Identifier);
					runtimePort?.AttachDesignTimePort(dtPort);
				}
				// Dictionary.Add throws ArgumentException on a duplicate id. This is why
				// OnUpdateTransactionChanged and OnSilentUpdateEnded remove the old runtime block
				// before creating it again.
				blockForwarders.Add(runtimeBlock.Id, blockStateForwarder);
				runtimeBlock.CalculationFailedChanged -= blockStateForwarder.OnCalculationFailedChanged;
				runtimeBlock.BlockInformationChanged -= blockStateForwarder.OnBlockInformationChanged;
				runtimeBlock.CalculationFailedChanged += blockStateForwarder.OnCalculationFailedChanged;
				runtimeBlock.BlockInformationChanged += blockStateForwarder.OnBlockInformationChanged;
				if (runtimeBlock is IScheduledBlock iScheduledBlock)
				{
					iScheduledBlock.ScheduleCadenceUpdated -= blockStateForwarder.OnScheduleCadenceUpdated;
					iScheduledBlock.ScheduleCadenceUpdated += blockStateForwarder.OnScheduleCadenceUpdated;
				}
				if (runtimeBlock is IScheduledTimeConditionBlock scheduledTimeConditionBlock)
				{
					scheduledTimeConditionBlock.ScheduleCadenceUpdated -= blockStateForwarder.OnScheduleCadenceUpdated;
					scheduledTimeConditionBlock.ScheduleCadenceUpdated += blockStateForwarder.OnScheduleCadenceUpdated;
				}
			}
			return runtimeBlock;
		}

		/// <summary>
		/// A port with a dynamic descriptor is updated from its current data type and descriptor;
		/// any other port is updated from its descriptor and identifier. Attributes come from the
		/// design-time port when they form an IPortAttribute array, and otherwise from the
		/// descriptor. A dynamic port must be a data port, because the cast throws
		/// InvalidCastException otherwise.
		/// </summary>
		private void AddRuntimePort(RuntimeBlock rtBlock, IDesignTimePort dtPort)
		{
			if (dtPort.PortDescriptor is DynamicPortDescriptor descriptor)
			{
				rtBlock.UpdatePort(((IDesignTimeDataPort)dtPort).CurrentDataType, descriptor, dtPort.Attributes as IPortAttribute[] ?? descriptor.Attributes, -1);
			}
			else
			{
				rtBlock.UpdatePort(dtPort.PortDescriptor, dtPort.Identifier, dtPort.Attributes as IPortAttribute[] ?? dtPort.PortDescriptor.Attributes, -1);
			}
			if (dtPort is IDesignTimeDataPort iDesignTimeDataPort)
			{
				rtBlock.SetPortMode(dtPort.Identifier, iDesignTimeDataPort.CurrentPortMode);
			}
			// The lookup runs after UpdatePort, so the forwarder is attached to whatever port the
			// block now holds for this identifier.
			RuntimePort runtimePort = rtBlock.GetPort(dtPort.Identifier);
			if (runtimePort != null)
			{
				SubscribeRuntimePorts(new List<RuntimePort> { runtimePort });
			}
			// During a reload, not every runtime block exists yet, so AddConnection could not find
			// the other end. OnSilentUpdateEnded adds all connections after the blocks are built.
			if (isReloading)
			{
				return;
			}
			for (int i = 0; i < dtPort.Connections.Count; i++)
			{
				AddConnection(dtPort.Connections[i]);
			}
		}

		/// <summary>
		/// The data-port forwarder is detached while the port can still be found by identifier, and
		/// only then is the port removed by descriptor.
		/// </summary>
		private void RemoveRuntimePort(RuntimeBlock rtBlock, IDesignTimePort dtPort)
		{
			if (rtBlock.GetPort(dtPort.Identifier) is RuntimePort runtimePort)
			{
				UnsubscribeRuntimePorts(new List<RuntimePort> { runtimePort });
			}
			rtBlock.RemovePort(dtPort.PortDescriptor);
		}

		/// <summary>
		/// Each handler is removed before it is added, so calling this twice for the same block
		/// leaves exactly one subscription. The handlers are methods of this instance, so the
		/// delegates compare equal. The block's properties, ports and interchangeable inputs are
		/// then subscribed in turn.
		/// </summary>
		private void SubscribeBlock(IDesignTimeBlock e)
		{
			e.PropertiesChanged -= OnPropertiesChanged;
			e.PortsChanged -= OnPortsChanged;
			e.InterchangeableInputsChanged -= OnInterchangeableInputsChanged;
			e.TargetIdChanged -= OnTargetIdChanged;
			e.IsTargetValidChanged -= OnIsTargetValidChanged;
			e.ScheduleModeChanged -= OnScheduleModeChanged;
			e.CollaborationInstanceChanged -= OnCollaborationInstanceChanged;
			e.DisplayNameChanged -= OnDisplayNameChanged;
			e.UpdateTransactionChanged -= OnUpdateTransactionChanged;
			e.PropertiesChanged += OnPropertiesChanged;
			e.PortsChanged += OnPortsChanged;
			e.InterchangeableInputsChanged += OnInterchangeableInputsChanged;
			e.TargetIdChanged += OnTargetIdChanged;
			e.IsTargetValidChanged += OnIsTargetValidChanged;
			e.ScheduleModeChanged += OnScheduleModeChanged;
			e.CollaborationInstanceChanged += OnCollaborationInstanceChanged;
			e.DisplayNameChanged += OnDisplayNameChanged;
			e.UpdateTransactionChanged += OnUpdateTransactionChanged;
			SubscribeProperties((IList<IDesignTimeBlockProperty>)e.Properties);
			SubscribePorts((IList<IDesignTimePort>)e.Ports);
			SubscribeInterchangeableInputs((IList<IDesignTimeInterchangeableInput>)e.InterchangeableInputs);
		}

		private void OnDisplayNameChanged(object sender, ValueChangedEventArgs<string> e)
		{
			// The update is silently skipped when the sender is not a design-time block or has no
			// runtime counterpart.
			if (!(sender is IDesignTimeBlock iDesignTimeBlock) || !(runtimeModel.FindBlock(iDesignTimeBlock.Id) is RuntimeBlock runtimeBlock))
			{
				return;
			}
			runtimeBlock.DisplayName = e.NewValue;
		}

		private void OnCollaborationInstanceChanged(object sender, ValueChangedEventArgs<Guid> e)
		{
			if (sender is IDesignTimeBlock iDesignTimeBlock)
			{
				RuntimeBlock runtimeBlock = runtimeModel.FindBlock(iDesignTimeBlock.Id);
				if (runtimeBlock != null)
				{
					// The design-time collaboration instance is stored as the runtime
					// ScheduleInstance.
					runtimeBlock.ScheduleInstance = e.NewValue;
				}
			}
		}

		private void OnScheduleModeChanged(object sender, ValueChangedEventArgs<WorkflowScheduleModes> e)
		{
			if (sender is IDesignTimeBlock iDesignTimeBlock)
			{
				RuntimeBlock runtimeBlock = runtimeModel.FindBlock(iDesignTimeBlock.Id);
				if (runtimeBlock != null)
				{
					runtimeBlock.ScheduleMode = e.NewValue;
				}
			}
		}

		/// <summary>
		/// UpdateTransactionChanged stays attached. This lets OnUpdateTransactionChanged, which
		/// calls this method, still receive the end of the transaction.
		/// </summary>
		private void UnsubscribeBlock(IDesignTimeBlock e)
		{
			e.PropertiesChanged -= OnPropertiesChanged;
			e.PortsChanged -= OnPortsChanged;
			e.InterchangeableInputsChanged -= OnInterchangeableInputsChanged;
			e.TargetIdChanged -= OnTargetIdChanged;
			e.IsTargetValidChanged -= OnIsTargetValidChanged;
			e.DisplayNameChanged -= OnDisplayNameChanged;
			e.ScheduleModeChanged -= OnScheduleModeChanged;
			e.CollaborationInstanceChanged -= OnCollaborationInstanceChanged;
			UnsubscribeProperties((IList<IDesignTimeBlockProperty>)e.Properties);
			UnsubscribePorts((IList<IDesignTimePort>)e.Ports);
			UnsubscribeInterchangeableInputs((IList<IDesignTimeInterchangeableInput>)e.InterchangeableInputs);
		}

		/// <summary>
		/// On Add, each new block is subscribed, created, reconciled against the ports and
		/// properties its type brings, filled from the design-time block and then notified. On
		/// Remove, each block goes through RemoveBlock. Other actions are only logged. Disposal is
		/// checked before IsActive, so a disposed instance throws even when inactive.
		/// </summary>
		private void OnBlocksChanged(object sender, ListChangedEventArgs<IDesignTimeBlock> e)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("DataModel");
			}
			if (!IsActive)
			{
				return;
			}
			switch (e.Action)
			{
			case ListAction.Add:
				for (int i = 0; i < e.NewItems.Count; i++)
				{
					IDesignTimeBlock dtBlock = e.NewItems[i];
					// When no runtime block exists yet, the property forwarders stored here carry
					// a null runtime property. AddProperties below calls SubscribeProperties again
					// and replaces those entries once the runtime properties exist.
					SubscribeBlock(dtBlock);
					// Each block gets its own notifier, so each initialization callback belongs to
					// one block.
					InitializationNotifier notifier = new InitializationNotifier();
					RuntimeBlock runtimeBlock = CreateRuntimeBlock(dtBlock, notifier);
					if (runtimeBlock != null)
					{
						// Walks backwards because RemovePort may shrink runtimeBlock.Ports while
						// the loop runs. Ports that the block type creates but the design-time
						// block no longer has, either as a plain port or as interchangeable-input
						// content, are dropped. Dynamic data ports whose type differs are retyped.
						for (int num = runtimeBlock.Ports.Count - 1; num >= 0; num--)
						{
							RuntimePort item = runtimeBlock.Ports[num];
							IDesignTimePort designTimePort = dtBlock.GetPort(item.PortDescriptor);
							IDesignTimeInterchangeableInput input = dtBlock.FindInputByIdentifier(item.Identifier);
							if (designTimePort == null && input == null)
							{
								runtimeBlock.RemovePort(item.PortDescriptor);
							}
							else if (item.PortDescriptor.PortClass == PortClasses.Data)
							{
								RuntimeDataPort runtimeDataPort = (RuntimeDataPort)(object)item;
								IDesignTimeDataPort iDesignTimeDataPort = ((designTimePort == null) ? ((IDesignTimeDataPort)(object)input.CurrentContent) : ((IDesignTimeDataPort)(object)designTimePort));
								// Only a dynamic port takes the design-time type; a fixed one keeps
								// the type its block was made with.
								DynamicPortDescriptor dynamicPort = item.PortDescriptor as DynamicPortDescriptor;
								// The (object) cast makes this a reference comparison, so two
								// distinct data-type instances count as different even if they are
								// equivalent.
								if (dynamicPort != null && (object)iDesignTimeDataPort.CurrentDataType != runtimeDataPort.DataType)
								{
									runtimeBlock.UpdatePort(iDesignTimeDataPort.CurrentDataType, dynamicPort);
								}
							}
						}
						// Walks backwards because RemoveProperty can shrink the list. A property
						// is dropped when the design-time block has neither a matching property
						// nor an input with its identifier. It is also dropped when the
						// design-time data type differs by reference, for example a runtime number
						// property whose design-time counterpart is now text; AddProperties then
						// adds it again from the design-time descriptor.
						for (int num2 = runtimeBlock.Properties.Count - 1; num2 >= 0; num2--)
						{
							RuntimeBlockProperty runtimeBlockProperty = runtimeBlock.Properties[num2];
							IDesignTimeBlockProperty designTimeBlockProperty = dtBlock.GetProperty(runtimeBlockProperty.Descriptor);
							IDesignTimeInterchangeableInput input2 = dtBlock.FindInputByIdentifier(runtimeBlockProperty.Identifier);
							if (designTimeBlockProperty == null && input2 == null)
							{
								runtimeBlock.RemoveProperty(runtimeBlockProperty.Descriptor);
							}
							else if (designTimeBlockProperty != null && (object)designTimeBlockProperty.CurrentDataType != runtimeBlockProperty.Descriptor.Type)
							{
								runtimeBlock.RemoveProperty(runtimeBlockProperty.Descriptor);
							}
						}
						// Ports come before interchangeable inputs and properties, and Notify
						// comes last, so the block's initialization callback runs only after the
						// whole port and property set is in place.
						AddPorts(runtimeBlock, (IList)dtBlock.Ports);
						AddInterchangeableInputs(runtimeBlock, (IList)dtBlock.InterchangeableInputs);
						AddProperties(runtimeBlock, dtBlock.Properties);
						notifier.Notify();
					}
				}
				break;
			case ListAction.Remove:
				for (int j = 0; j < e.OldItems.Count; j++)
				{
					RemoveBlock(e.OldItems[j]);
				}
				break;
			default:
				log.Debug("Unsupported ListChangedAction: " + e.Action);
				break;
			}
		}

		/// <summary>
		/// The content-change handlers are moved from the removed inputs to the added ones before
		/// the runtime block is changed, so a later content swap on a new input is followed. Unlike
		/// block events, this does not check IsActive.
		/// </summary>
		private void OnInterchangeableInputsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("DataModel");
			}
			if (e.OldItems != null)
			{
				for (int i = 0; i < e.OldItems.Count; i++)
				{
					((IDesignTimeInterchangeableInput)e.OldItems[i]).CurrentContentChanged -= OnInterchangeableInputContentChanged;
				}
			}
			if (e.NewItems != null)
			{
				for (int j = 0; j < e.NewItems.Count; j++)
				{
					((IDesignTimeInterchangeableInput)e.NewItems[j]).CurrentContentChanged += OnInterchangeableInputContentChanged;
				}
			}
			HandleCollectionChanged(sender, e, AddInterchangeableInputs, RemoveInterchangeableInputs);
		}

		private void OnTargetIdChanged(object sender, ValueChangedEventArgs<string> e)
		{
			if (sender is IDesignTimeBlock iDesignTimeBlock)
			{
				RuntimeBlock runtimeBlock = runtimeModel.FindBlock(iDesignTimeBlock.Id);
				if (runtimeBlock != null)
				{
					runtimeBlock.TargetId = e.NewValue;
				}
			}
		}

		private void OnIsTargetValidChanged(object sender, ValueChangedEventArgs<bool> e)
		{
			if (sender is IDesignTimeBlock iDesignTimeBlock)
			{
				RuntimeBlock runtimeBlock = runtimeModel.FindBlock(iDesignTimeBlock.Id);
				if (runtimeBlock != null)
				{
					runtimeBlock.IsTargetValid = e.NewValue;
				}
			}
		}

		private void OnPortsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("DataModel");
			}
			HandleCollectionChanged(sender, e, AddPorts, RemovePorts);
		}

		private void OnPropertiesChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("DataModel");
			}
			HandleCollectionChanged(sender, e, AddProperties, RemoveProperties);
		}

		/// <summary>
		/// Finds the runtime block for the sending design-time block and does nothing if there is
		/// none. Replace is treated as a remove followed by an add. Reset and Move are only logged,
		/// naming the type of the first new item, or else of the first old item.
		/// </summary>
		private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs ale, Action<RuntimeBlock, IList> addAction, Action<RuntimeBlock, IList> removeAction)
		{
			if (!(sender is IDesignTimeBlock iDesignTimeBlock))
			{
				return;
			}
			RuntimeBlock runtimeBlock = runtimeModel.FindBlock(iDesignTimeBlock.Id);
			if (runtimeBlock != null)
			{
				switch (ale.Action)
				{
				case NotifyCollectionChangedAction.Add:
					addAction(runtimeBlock, ale.NewItems);
					break;
				case NotifyCollectionChangedAction.Remove:
					removeAction(runtimeBlock, ale.OldItems);
					break;
				case NotifyCollectionChangedAction.Replace:
					removeAction(runtimeBlock, ale.OldItems);
					addAction(runtimeBlock, ale.NewItems);
					break;
				default:
				{
					string text = "Unknown";
					if (ale.NewItems != null && ale.NewItems.Count > 0)
					{
						text = ale.NewItems[0].GetType().Name;
					}
					else if (ale.OldItems != null && ale.OldItems.Count > 0)
					{
						text = ale.OldItems[0].GetType().Name;
					}
					log.Debug("Unsupported collection changed event on RuntimePort edges for " + ale.Action.ToString() + " event on item type " + text);
					break;
				}
				}
			}
		}

		/// <summary>
		/// Adds each input's current content as a runtime port or property and subscribes it. Items
		/// that are not inputs, and content that is neither a port nor a property, are skipped.
		/// </summary>
		private void AddInterchangeableInputs(RuntimeBlock runtimeBlock, IList items)
		{
			for (int i = 0; i < items.Count; i++)
			{
				if (!(items[i] is IDesignTimeInterchangeableInput dtInput))
				{
					continue;
				}
				if (dtInput.CurrentContentType == InterchangeableInputType.Port)
				{
					// AddRuntimePort also adds the port's connections unless a reload is in
					// progress.
					AddRuntimePort(runtimeBlock, (IDesignTimePort)(object)dtInput.CurrentContent);
					SubscribePorts(new List<IDesignTimePort> { (IDesignTimePort)(object)dtInput.CurrentContent });
				}
				else if (dtInput.CurrentContentType == InterchangeableInputType.Property)
				{
					IDesignTimeBlockProperty dtProperty = (IDesignTimeBlockProperty)(object)dtInput.CurrentContent;
					RuntimeBlockProperty runtimeBlockProperty = runtimeBlock.AddProperty(dtProperty.Descriptor);
					if (runtimeBlockProperty != null)
					{
						runtimeBlockProperty.UpdatePropertyFromDesignTime(dtProperty);
					}
					SubscribeProperties(new List<IDesignTimeBlockProperty> { (IDesignTimeBlockProperty)(object)dtInput.CurrentContent });
				}
			}
		}

		/// <summary>
		/// Design-time handlers and the data-port forwarder are removed before the runtime port is
		/// removed by descriptor, while the port can still be found by identifier.
		/// </summary>
		private void RemoveInterchangeableInputs(RuntimeBlock runtimeBlock, IList items)
		{
			for (int i = 0; i < items.Count; i++)
			{
				if (!(items[i] is IDesignTimeInterchangeableInput dtInput))
				{
					continue;
				}
				if (dtInput.CurrentContentType == InterchangeableInputType.Port)
				{
					IDesignTimePort port = (IDesignTimePort)(object)dtInput.CurrentContent;
					UnsubscribePorts(new List<IDesignTimePort> { port });
					if (runtimeBlock.GetPort(port.Identifier) is RuntimePort runtimePort)
					{
						UnsubscribeRuntimePorts(new List<RuntimePort> { runtimePort });
					}
					runtimeBlock.RemovePort(((IDesignTimePort)(object)dtInput.CurrentContent).PortDescriptor);
				}
				else if (dtInput.CurrentContentType == InterchangeableInputType.Property)
				{
					UnsubscribeProperties(new List<IDesignTimeBlockProperty> { (IDesignTimeBlockProperty)(object)dtInput.CurrentContent });
					runtimeBlock.RemoveProperty(((IDesignTimeBlockProperty)(object)dtInput.CurrentContent).Descriptor);
				}
			}
		}

		/// <summary>
		/// Items that are not design-time ports are skipped. Each port is built at runtime before
		/// it is subscribed.
		/// </summary>
		private void AddPorts(RuntimeBlock runtimeBlock, IList items)
		{
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i] is IDesignTimePort dtPort)
				{
					AddRuntimePort(runtimeBlock, dtPort);
					SubscribePorts(new List<IDesignTimePort> { dtPort });
				}
			}
		}

		/// <summary>
		/// The forwarder is detached while GetPort can still find the runtime port; the port is
		/// removed next, and design-time handlers last.
		/// </summary>
		private void RemovePorts(RuntimeBlock runtimeBlock, IList items)
		{
			for (int i = 0; i < items.Count; i++)
			{
				if (!(items[i] is IDesignTimePort port))
				{
					continue;
				}
				if (runtimeBlock.GetPort(port.Identifier) is RuntimePort runtimePort)
				{
					UnsubscribeRuntimePorts(new List<RuntimePort> { runtimePort });
				}
				runtimeBlock.RemovePort(port.PortDescriptor);
				UnsubscribePorts(new List<IDesignTimePort> { port });
			}
		}

		/// <summary>
		/// AddProperty may return null. Values are copied from the design-time property only when a
		/// runtime property comes back, but the design-time property is subscribed either way.
		/// </summary>
		private void AddProperties(RuntimeBlock runtimeBlock, IList items)
		{
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i] is IDesignTimeBlockProperty dtProperty)
				{
					RuntimeBlockProperty runtimeBlockProperty = runtimeBlock.AddProperty(dtProperty.Descriptor);
					if (runtimeBlockProperty != null)
					{
						runtimeBlockProperty.UpdatePropertyFromDesignTime(dtProperty);
					}
					SubscribeProperties(new List<IDesignTimeBlockProperty> { dtProperty });
				}
			}
		}

		private void RemoveProperties(RuntimeBlock runtimeBlock, IList items)
		{
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i] is IDesignTimeBlockProperty prop)
				{
					runtimeBlock.RemoveProperty(prop.Descriptor);
					UnsubscribeProperties(new List<IDesignTimeBlockProperty> { prop });
				}
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
		}

		/// <summary>
		/// Deactivate runs before disposed is set, because Deactivate throws once the flag is set.
		/// A second Dispose call does nothing.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					Deactivate();
					designTimeModel.BlocksChanged -= OnBlocksChanged;
					designTimeModel.SilentUpdateEnded -= OnSilentUpdateEnded;
				}
				disposed = true;
			}
		}

		public bool IsActive
		{
			get
			{
				return isActive;
			}
			private set
			{
				isActive = value;
			}
		}

		/// <summary>
		/// Throws after disposal; calling it while already active does nothing. Each design-time
		/// block is created at runtime, subscribed, and then notified. The ports and properties are
		/// not reconciled here the way OnBlocksChanged does for added blocks.
		/// </summary>
		public void Activate()
		{
			if (disposed)
			{
				throw new ObjectDisposedException("DataModel");
			}
			if (!IsActive)
			{
				for (int i = 0; i < designTimeModel.Blocks.Count; i++)
				{
					InitializationNotifier notifier = new InitializationNotifier();
					CreateRuntimeBlock(designTimeModel.Blocks[i], notifier);
					SubscribeBlock(designTimeModel.Blocks[i]);
					notifier.Notify();
				}
				IsActive = true;
			}
		}

		/// <summary>
		/// The runtime block map is copied first, because RemoveRuntimeBlock removes entries from
		/// runtimeModel.Blocks and changing a dictionary while enumerating it throws
		/// InvalidOperationException. A runtime block whose design-time block is gone is still
		/// removed; only the unsubscribe is skipped.
		/// </summary>
		public void Deactivate()
		{
			if (disposed)
			{
				throw new ObjectDisposedException("DataModel");
			}
			if (IsActive)
			{
				Dictionary<Guid, RuntimeBlock> dictionary = new Dictionary<Guid, RuntimeBlock>((IDictionary<Guid, RuntimeBlock>)runtimeModel.Blocks);
				foreach (KeyValuePair<Guid, RuntimeBlock> keyValuePair in dictionary)
				{
					IDesignTimeBlock dtBlock = designTimeModel.FindBlockByBlockId(keyValuePair.Key);
					if (dtBlock != null)
					{
						UnsubscribeBlock(dtBlock);
					}
					RemoveRuntimeBlock(keyValuePair.Value);
				}
				IsActive = false;
			}
		}

		private void OnSilentUpdateEnded(object sender, EventArgs e)
		{
			// The runtime blocks and their forwarders are released and the model is cleared first,
			// then rebuilt from the full design-time block list as one Add event.
			Dictionary<Guid, RuntimeBlock> oldBlocks = new Dictionary<Guid, RuntimeBlock>((IDictionary<Guid, RuntimeBlock>)runtimeModel.Blocks);
			foreach (RuntimeBlock rtBlock in oldBlocks.Values)
			{
				RemoveRuntimeBlock(rtBlock);
			}
			runtimeModel.Clear();
			isReloading = true;
			// OnBlocksChanged returns early while inactive, so in that state the runtime model is
			// left empty after the clear. Blocks already subscribed are subscribed again, and the
			// remove-then-add pattern keeps one handler each.
			OnBlocksChanged(designTimeModel, new ListChangedEventArgs<IDesignTimeBlock>(null, (IList<IDesignTimeBlock>)designTimeModel.Blocks, ListAction.Add));
			isReloading = false;
			// The second pass replays every port's connection list as an Add, including ports held
			// by interchangeable inputs. If one connection appears in the lists of both its ports,
			// the IsConnected check in AddConnection keeps it from being connected twice.
			for (int i = 0; i < designTimeModel.Blocks.Count; i++)
			{
				IDesignTimeBlock iDesignTimeBlock = designTimeModel.Blocks[i];
				for (int num = 0; num < iDesignTimeBlock.Ports.Count; num++)
				{
					IDesignTimePort iDesignTimePort = iDesignTimeBlock.Ports[num];
					OnConnectionsChanged(iDesignTimePort, new ListChangedEventArgs<IDesignTimeConnection>(null, (IList<IDesignTimeConnection>)iDesignTimePort.Connections, ListAction.Add));
				}
				for (int num2 = 0; num2 < iDesignTimeBlock.InterchangeableInputs.Count; num2++)
				{
					if (iDesignTimeBlock.InterchangeableInputs[num2].CurrentContent is IDesignTimePort iDesignTimePort2)
					{
						OnConnectionsChanged(iDesignTimePort2, new ListChangedEventArgs<IDesignTimeConnection>(null, (IList<IDesignTimeConnection>)iDesignTimePort2.Connections, ListAction.Add));
					}
				}
			}
			// The runtime model is told the reload is finished only after blocks and connections
			// are both in place.
			runtimeModel.CompleteReload();
		}

		/// <summary>
		/// When a transaction starts, the runtime block is flagged and stops following design-time
		/// changes. When it ends, the runtime block is removed and rebuilt from the block's current
		/// design-time state, and then subscribed again. OnBlocksChanged already subscribes the
		/// block, so the extra SubscribeBlock call leaves one handler each.
		/// </summary>
		private void OnUpdateTransactionChanged(object sender, ValueChangedEventArgs<bool> e)
		{
			DesignTimeBlock designTimeBlock = (DesignTimeBlock)sender;
			if (designTimeBlock == null)
			{
				log.Error("Sender is not a valid IDesignTimeBlock");
				return;
			}
			RuntimeBlock runtimeBlock = runtimeModel.FindBlock(designTimeBlock.Id);
			if (runtimeBlock == null)
			{
				log.Error("TransActionInProgressChanged: Unable to find runtime block for block in a transaction");
			}
			else if (e.NewValue)
			{
				runtimeBlock.TransActionInProgress = true;
				UnsubscribeBlock(designTimeBlock);
			}
			else
			{
				RemoveRuntimeBlock(runtimeBlock);
				OnBlocksChanged(this, new ListChangedEventArgs<IDesignTimeBlock>(null, new List<IDesignTimeBlock> { designTimeBlock }, ListAction.Add));
				SubscribeBlock(designTimeBlock);
				runtimeBlock.TransActionInProgress = false;
			}
		}

		/// <summary>
		/// Each input's content-change handler is removed and re-added, so repeated calls leave one
		/// subscription. Its current content is then subscribed as a port or a property; other
		/// content types get no further handling.
		/// </summary>
		private void SubscribeInterchangeableInputs(IList<IDesignTimeInterchangeableInput> list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				IDesignTimeInterchangeableInput iDesignTimeInterchangeableInput = list[i];
				iDesignTimeInterchangeableInput.CurrentContentChanged -= OnInterchangeableInputContentChanged;
				iDesignTimeInterchangeableInput.CurrentContentChanged += OnInterchangeableInputContentChanged;
				switch (iDesignTimeInterchangeableInput.CurrentContentType)
				{
				case InterchangeableInputType.Port:
					SubscribePorts(new List<IDesignTimePort> { (IDesignTimePort)(object)iDesignTimeInterchangeableInput.CurrentContent });
					break;
				case InterchangeableInputType.Property:
					SubscribeProperties(new List<IDesignTimeBlockProperty> { (IDesignTimeBlockProperty)(object)iDesignTimeInterchangeableInput.CurrentContent });
					break;
				}
			}
		}

		private void UnsubscribeInterchangeableInputs(IList<IDesignTimeInterchangeableInput> list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				IDesignTimeInterchangeableInput iDesignTimeInterchangeableInput = list[i];
				iDesignTimeInterchangeableInput.CurrentContentChanged -= OnInterchangeableInputContentChanged;
				switch (iDesignTimeInterchangeableInput.CurrentContentType)
				{
				case InterchangeableInputType.Port:
					UnsubscribePorts(new List<IDesignTimePort> { (IDesignTimePort)(object)iDesignTimeInterchangeableInput.CurrentContent });
					break;
				case InterchangeableInputType.Property:
					UnsubscribeProperties(new List<IDesignTimeBlockProperty> { (IDesignTimeBlockProperty)(object)iDesignTimeInterchangeableInput.CurrentContent });
					break;
				}
			}
		}

		/// <summary>
		/// The runtime block is found through the owner of the input's current content. The runtime
		/// structure is swapped first, then the design-time handlers move from the old content to
		/// the new. Any content type other than Port is taken to be a property, and the cast throws
		/// otherwise.
		/// </summary>
		private void OnInterchangeableInputContentChanged(object sender, ValueChangedEventArgs<IInterchangeableInputContent> e)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("DataModel");
			}
			if (!(sender is IDesignTimeInterchangeableInput designTimeInterchangeableInput))
			{
				return;
			}
			RuntimeBlock runtimeBlock = runtimeModel.FindBlock(designTimeInterchangeableInput.CurrentContent.Owner.Id);
			if (runtimeBlock != null && !ExchangeInterchangeableInputContent(runtimeBlock, e.OldValue, e.NewValue))
			{
				log.DebugFormat("Could not exchange content of interchangeable input {1} on block {0} from {2} to {3}.", runtimeBlock.Id, designTimeInterchangeableInput.Identifier, e.OldValue, e.NewValue);
			}
			if (e.OldValue is IDesignTimePort oldPort)
			{
				UnsubscribePorts(new List<IDesignTimePort> { oldPort });
			}
			else if (e.OldValue is IDesignTimeBlockProperty oldProperty)
			{
				UnsubscribeProperties(new List<IDesignTimeBlockProperty> { oldProperty });
			}
			if (designTimeInterchangeableInput.CurrentContentType == InterchangeableInputType.Port)
			{
				IDesignTimePort newPort = (IDesignTimePort)(object)e.NewValue;
				SubscribePorts(new List<IDesignTimePort> { newPort });
				return;
			}
			IDesignTimeBlockProperty item = (IDesignTimeBlockProperty)(object)e.NewValue;
			SubscribeProperties(new List<IDesignTimeBlockProperty> { item });
		}

		/// <summary>
		/// Handles the four swaps between port and property contents, each run as one delegate
		/// through runtimeBlock.Execute. It returns false when either side is null or is neither a
		/// port nor a property; for example, an input with no previous content (OldValue null) gets
		/// no runtime change and is logged by the caller.
		/// </summary>
		private bool ExchangeInterchangeableInputContent(RuntimeBlock runtimeBlock, IInterchangeableInputContent oldContent, IInterchangeableInputContent newContent)
		{
			bool result = false;
			IDesignTimePort oldPort = oldContent as IDesignTimePort;
			IDesignTimeBlockProperty newProperty = newContent as IDesignTimeBlockProperty;
			if (oldPort != null && newProperty != null)
			{
				runtimeBlock.Execute(delegate
				{
					// RemoveRuntimePort detaches the data-port forwarder before the old port goes
					// away.
					RemoveRuntimePort(runtimeBlock, oldPort);
					RuntimeBlockProperty runtimeBlockProperty = runtimeBlock.AddProperty(newProperty.Descriptor);
					if (runtimeBlockProperty != null)
					{
						runtimeBlockProperty.UpdatePropertyFromDesignTime(newProperty);
					}
				});
				result = true;
			}
			else
			{
				IDesignTimeBlockProperty oldProperty = oldContent as IDesignTimeBlockProperty;
				IDesignTimePort newPort = newContent as IDesignTimePort;
				if (oldProperty != null && newPort != null)
				{
					runtimeBlock.Execute(delegate
					{
						runtimeBlock.RemoveProperty(oldProperty.Descriptor);
						// AddRuntimePort also sets the port mode, attaches a forwarder and adds
						// connections unless a reload is running.
						AddRuntimePort(runtimeBlock, newPort);
					});
					result = true;
				}
				else if (oldPort != null && newPort != null)
				{
					runtimeBlock.Execute(delegate
					{
						RemoveRuntimePort(runtimeBlock, oldPort);
						runtimeBlock.RemovePort(oldPort.PortDescriptor);
						AddRuntimePort(runtimeBlock, newPort);
					});
					result = true;
				}
				else if (oldProperty != null && newProperty != null)
				{
					runtimeBlock.Execute(delegate
					{
						runtimeBlock.RemoveProperty(oldProperty.Descriptor);
						RuntimeBlockProperty runtimeBlockProperty = runtimeBlock.AddProperty(newProperty.Descriptor);
						if (runtimeBlockProperty != null)
						{
							runtimeBlockProperty.UpdatePropertyFromDesignTime(newProperty);
						}
					});
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Each handler is removed before it is added, so repeated calls leave one subscription. A
		/// port can be of more than one kind, so each kind is checked on its own.
		/// </summary>
		private void SubscribePorts(IList<IDesignTimePort> port)
		{
			for (int i = 0; i < port.Count; i++)
			{
				IDesignTimePort port2 = port[i];
				port2.ConnectionsChanged -= OnConnectionsChanged;
				port2.AttributeChanged -= OnAttributeChanged;
				port2.ConnectionsChanged += OnConnectionsChanged;
				port2.AttributeChanged += OnAttributeChanged;
				if (port2 is IDesignTimeDataPort designTimeDataPort)
				{
					designTimeDataPort.DataTypeChanged -= OnDataTypeChanged;
					designTimeDataPort.PortModeChanged -= OnPortModeChanged;
					designTimeDataPort.DataTypeChanged += OnDataTypeChanged;
					designTimeDataPort.PortModeChanged += OnPortModeChanged;
				}
				if (port2 is IDesignTimeEventInPort designTimeEventInPort)
				{
					designTimeEventInPort.InputEventExecutionRequested -= OnInputEventExecutionRequested;
					designTimeEventInPort.InputEventExecutionRequested += OnInputEventExecutionRequested;
				}
				if (port2 is IDesignTimeEventOutPort designTimeEventOutPort)
				{
					designTimeEventOutPort.OutputEventExecutionRequested -= OnOutputEventExecutionRequested;
					designTimeEventOutPort.OutputEventExecutionRequested += OnOutputEventExecutionRequested;
				}
			}
		}

		/// <summary>
		/// A design-time request to fire an output event triggers the matching runtime out-port. A
		/// missing block, a missing port or a different port type does nothing.
		/// </summary>
		private void OnOutputEventExecutionRequested(object sender, EventArgs e)
		{
			if (sender is IDesignTimeEventOutPort designTimeEventOutPort)
			{
				RuntimePort runtimePort = runtimeModel.FindBlock(designTimeEventOutPort.Owner.Id)?.GetPort(designTimeEventOutPort.Identifier);
				(runtimePort as RuntimeEventOutPort)?.Trigger();
			}
		}

		private void OnInputEventExecutionRequested(object sender, EventArgs e)
		{
			if (sender is IDesignTimeEventInPort designTimeEventInPort)
			{
				RuntimePort runtimePort = runtimeModel.FindBlock(designTimeEventInPort.Owner.Id)?.GetPort(designTimeEventInPort.Identifier);
				(runtimePort as RuntimeEventInPort)?.Trigger(null);
			}
		}

		private void UnsubscribePorts(IList<IDesignTimePort> port)
		{
			for (int i = 0; i < port.Count; i++)
			{
				IDesignTimePort port2 = port[i];
				port2.ConnectionsChanged -= OnConnectionsChanged;
				port2.AttributeChanged -= OnAttributeChanged;
				if (port2 is IDesignTimeDataPort designTimeDataPort)
				{
					designTimeDataPort.DataTypeChanged -= OnDataTypeChanged;
					designTimeDataPort.PortModeChanged -= OnPortModeChanged;
				}
				if (port2 is IDesignTimeEventInPort designTimeEventInPort)
				{
					designTimeEventInPort.InputEventExecutionRequested -= OnInputEventExecutionRequested;
				}
				if (port2 is IDesignTimeEventOutPort designTimeEventOutPort)
				{
					designTimeEventOutPort.OutputEventExecutionRequested -= OnOutputEventExecutionRequested;
				}
			}
		}

		/// <summary>
		/// Only data ports get forwarders. An existing forwarder is kept, and its handlers are
		/// detached before being attached again. Otherwise a new forwarder is created, but only
		/// when the owner's design-time block has a data port with the same identifier; that
		/// owner's design-time block must exist, since it is dereferenced without a null check.
		/// </summary>
		private void SubscribeRuntimePorts(IList<RuntimePort> port)
		{
			for (int i = 0; i < port.Count; i++)
			{
				if (!(port[i] is RuntimeDataPort runtimeDataPort))
				{
					continue;
				}
				if (dataPortForwarders.ContainsKey(runtimeDataPort))
				{
					DataPortForwarder forwarder = dataPortForwarders[runtimeDataPort];
					runtimeDataPort.ValueChanged -= forwarder.OnValueChanged;
					runtimeDataPort.Prefixed -= forwarder.OnPrefixChanged;
					runtimeDataPort.Postfixed -= forwarder.OnPostfixChanged;
				}
				else
				{
					IDesignTimeBlock designTimeBlock = designTimeModel.FindBlockByBlockId(runtimeDataPort.Owner.Id);
					if (designTimeBlock.FindPortByIdentifier(runtimeDataPort.Identifier) is IDesignTimeDataPort iDesignTimeDataPort)
					{
						// The constructor copies the runtime port's current value onto the
						// design-time port at once.
						dataPortForwarders[runtimeDataPort] = new DataPortForwarder(iDesignTimeDataPort, runtimeDataPort.CurrentValue);
					}
				}
				if (dataPortForwarders.TryGetValue(runtimeDataPort, out DataPortForwarder value))
				{
					runtimeDataPort.ValueChanged += value.OnValueChanged;
					runtimeDataPort.Prefixed += value.OnPrefixChanged;
					runtimeDataPort.Postfixed += value.OnPostfixChanged;
					dataPortForwarders[runtimeDataPort] = value;
				}
			}
		}

		/// <summary>
		/// The forwarder is detached, removed and then disposed. Any later call to its handlers
		/// would throw ObjectDisposedException.
		/// </summary>
		private void UnsubscribeRuntimePorts(IList<RuntimePort> port)
		{
			for (int i = 0; i < port.Count; i++)
			{
				if (port[i] is RuntimeDataPort key && dataPortForwarders.ContainsKey(key))
				{
					DataPortForwarder forwarder = dataPortForwarders[key];
					key.ValueChanged -= forwarder.OnValueChanged;
					key.Prefixed -= forwarder.OnPrefixChanged;
					key.Postfixed -= forwarder.OnPostfixChanged;
					dataPortForwarders.Remove(key);
					forwarder.Dispose();
				}
			}
		}

		/// <summary>
		/// Does not check IsActive or disposal itself; AddConnection and RemoveConnection throw
		/// after disposal. Only Add and Remove are acted on.
		/// </summary>
		private void OnConnectionsChanged(object sender, ListChangedEventArgs<IDesignTimeConnection> e)
		{
			switch (e.Action)
			{
			case ListAction.Add:
				for (int i = 0; i < e.NewItems.Count; i++)
				{
					AddConnection(e.NewItems[i]);
				}
				break;
			case ListAction.Remove:
				for (int j = 0; j < e.OldItems.Count; j++)
				{
					RemoveConnection(e.OldItems[j]);
				}
				break;
			default:
				log.Debug("Unsupported ListChangedAction: " + e.Action);
				break;
			}
		}

		/// <summary>
		/// Copies the changed attribute's value onto the runtime port's attribute with the same ID.
		/// Each of the three lookups that can fail (block, port, attribute) logs a debug message
		/// instead. The sender must be a design-time port, or the cast throws.
		/// </summary>
		private void OnAttributeChanged(object sender, AttributeChangedEventArgs e)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("DataModel");
			}
			IDesignTimePort designTimePort = (IDesignTimePort)sender;
			RuntimeBlock runtimeBlock = runtimeModel.FindBlock(designTimePort.Owner.Id);
			if (runtimeBlock != null)
			{
				RuntimePort runtimePort = runtimeBlock.GetPort(designTimePort.Identifier);
				if (runtimePort != null)
				{
					IPortAttribute attribute = runtimePort.FindAttribute(e.Attribute.ID);
					if (attribute != null)
					{
						attribute.Value = e.Attribute.Value;
					}
					else
					{
						log.DebugFormat("Could not update attribute " + e.Attribute.Name + " on port " + designTimePort.Owner.DisplayName + ":" + designTimePort.Identifier + " because it was not found in the port’s attribute list.", new object[0]);
					}
				}
				else
				{
					log.DebugFormat("Could not update attribute " + e.Attribute.Name + " on port " + designTimePort.Owner.DisplayName + ":" + designTimePort.Identifier + " because the runtime port could not be found", new object[0]);
				}
			}
			else
			{
				log.DebugFormat("Could not update attribute " + e.Attribute.Name + " on port " + designTimePort.Owner.DisplayName + " because the runtime block could not be found", new object[0]);
			}
		}

		/// <summary>
		/// The connection is made from the in-port's runtime block toward the out-port's block.
		/// Connect is called only when the pair is not already connected, so replaying a connection
		/// is harmless. When a block is missing, the message names which end is missing.
		/// </summary>
		private void AddConnection(IDesignTimeConnection e)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("DataModel");
			}
			RuntimeBlock runtimeBlock = runtimeModel.FindBlock(e.InPort.Owner.Id);
			RuntimeBlock runtimeBlock2 = runtimeModel.FindBlock(e.OutPort.Owner.Id);
			if (runtimeBlock != null && runtimeBlock2 != null)
			{
				if (!runtimeBlock.IsConnected(e.InPort.Identifier, runtimeBlock2, e.OutPort.Identifier) && !runtimeBlock.Connect(e.InPort.Identifier, runtimeBlock2, e.OutPort.Identifier))
				{
					log.DebugFormat(string.Format("Failed to create connection between port {0}.{1} and {2}.{3}.", runtimeBlock.Id, e.InPort.Identifier, runtimeBlock2.Id, e.OutPort.Identifier), new object[0]);
				}
			}
			else if (runtimeBlock == null && runtimeBlock2 == null)
			{
				log.DebugFormat(string.Format("Could not create connection because both blocks {0} and {1} were not found", e.InPort.Owner.Id, e.OutPort.Owner.Id), new object[0]);
			}
			else if (runtimeBlock == null)
			{
				log.DebugFormat(string.Format("Could not create connection because in block {0} was not found", e.InPort.Owner.Id), new object[0]);
			}
			else
			{
				log.DebugFormat(string.Format("Could not create connection because out block {0} was not found", e.OutPort.Owner.Id), new object[0]);
			}
		}

		/// <summary>
		/// Disconnect is called only for a pair that is connected, so removing an unknown
		/// connection does nothing. Missing blocks are logged the same way as in AddConnection.
		/// </summary>
		private void RemoveConnection(IDesignTimeConnection e)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("DataModel");
			}
			RuntimeBlock runtimeBlock = runtimeModel.FindBlock(e.InPort.Owner.Id);
			RuntimeBlock runtimeBlock2 = runtimeModel.FindBlock(e.OutPort.Owner.Id);
			if (runtimeBlock != null && runtimeBlock2 != null)
			{
				if (runtimeBlock.IsConnected(e.InPort.Identifier, runtimeBlock2, e.OutPort.Identifier) && !runtimeBlock.Disconnect(e.InPort.Identifier, runtimeBlock2, e.OutPort.Identifier))
				{
					log.DebugFormat("Failed to remove connection between port {0}.{1} and {2}.{3}.", new object[4]
					{
						runtimeBlock.Id,
						e.InPort.Identifier,
						runtimeBlock2.Id,
						e.OutPort.Identifier
					});
				}
			}
			else if (runtimeBlock == null && runtimeBlock2 == null)
			{
				log.DebugFormat("Could not remove connection because both blocks {0} and {1} were not found", e.InPort.Owner.Id, e.OutPort.Owner.Id);
			}
			else if (runtimeBlock == null)
			{
				log.DebugFormat("Could not remove connection because in block {0} was not found", e.InPort.Owner.Id);
			}
			else
			{
				log.DebugFormat("Could not remove connection because out block {0} was not found", e.OutPort.Owner.Id);
			}
		}

		/// <summary>
		/// A failed runtime update is only logged; a missing runtime block is ignored.
		/// </summary>
		private void OnPortModeChanged(object sender, ValueChangedEventArgs<PortMode> e)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("DataModel");
			}
			IDesignTimeDataPort designTimeDataPort = (IDesignTimeDataPort)sender;
			RuntimeBlock runtimeBlock = runtimeModel.FindBlock(designTimeDataPort.Owner.Id);
			if (runtimeBlock != null && !runtimeBlock.SetPortMode(designTimeDataPort.Identifier, e.NewValue))
			{
				log.DebugFormat("Updating block {0} portMode of {1} failed to update at runtime", runtimeBlock.Id, designTimeDataPort.Identifier);
			}
		}

		/// <summary>
		/// The forwarder is removed and disposed before UpdatePort. The port is then looked up
		/// again, so a new forwarder is created for the port now under that identifier and starts
		/// from that port's current value. Dynamic ports are retyped from the design-time data
		/// type; fixed ports are updated from their descriptor and identifier.
		/// </summary>
		private void OnDataTypeChanged(object sender, ValueChangedEventArgs<IBlockDataType> e)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("DataModel");
			}
			IDesignTimeDataPort designTimeDataPort = (IDesignTimeDataPort)sender;
			RuntimeBlock runtimeBlock = runtimeModel.FindBlock(designTimeDataPort.Owner.Id);
			if (runtimeBlock != null)
			{
				RuntimePort runtimePort = runtimeBlock.GetPort(designTimeDataPort.Identifier);
				if (runtimePort != null)
				{
					UnsubscribeRuntimePorts(new List<RuntimePort> { runtimePort });
				}
				if (designTimeDataPort.PortDescriptor is DynamicPortDescriptor descriptor)
				{
					if (!runtimeBlock.UpdatePort(designTimeDataPort.CurrentDataType, descriptor))
					{
						log.DebugFormat("Updating block {0} dataType of {1} failed to update at runtime", runtimeBlock.Id, designTimeDataPort.Identifier);
					}
				}
				else if (!runtimeBlock.UpdatePort(designTimeDataPort.PortDescriptor, designTimeDataPort.Identifier))
				{
					log.DebugFormat("Updating block {0} dataType of {1} failed to update at runtime", runtimeBlock.Id, designTimeDataPort.Identifier);
				}
				runtimePort = runtimeBlock.GetPort(designTimeDataPort.Identifier);
				if (runtimePort != null)
				{
					SubscribeRuntimePorts(new List<RuntimePort> { runtimePort });
				}
			}
		}

		/// <summary>
		/// Only properties whose descriptor is a runtime property are followed. Each call creates a
		/// new forwarder and overwrites the dictionary entry for the property. The forwarder is
		/// attached only when a runtime property exists. UpdateProperty then pushes the current
		/// design-time value into the runtime block, if there is one.
		/// </summary>
		private void SubscribeProperties(IList<IDesignTimeBlockProperty> properties)
		{
			for (int i = 0; i < properties.Count; i++)
			{
				IDesignTimeBlockProperty iDesignTimeBlockProperty = properties[i];
				if (!iDesignTimeBlockProperty.Descriptor.IsRuntimeProperty)
				{
					continue;
				}
				iDesignTimeBlockProperty.PropertyChanged -= OnPropertyChanged;
				iDesignTimeBlockProperty.PropertyChanged += OnPropertyChanged;
				RuntimeBlock runtimeBlock = runtimeModel.FindBlock(iDesignTimeBlockProperty.Owner.Id);
				RuntimeBlockProperty runtimeBlockProperty = runtimeBlock?.GetProperty(iDesignTimeBlockProperty.Descriptor);
				PropertyForwarder forwarder = new PropertyForwarder(iDesignTimeBlockProperty);
				if (runtimeBlockProperty != null)
				{
					runtimeBlockProperty.Prefixed -= forwarder.OnPrefixChanged;
					runtimeBlockProperty.Prefixed += forwarder.OnPrefixChanged;
					runtimeBlockProperty.Postfixed -= forwarder.OnPostfixChanged;
					runtimeBlockProperty.Postfixed += forwarder.OnPostfixChanged;
					runtimeBlockProperty.ValueChanged -= forwarder.OnValueChanged;
					runtimeBlockProperty.ValueChanged += forwarder.OnValueChanged;
				}
				propertyForwarders[iDesignTimeBlockProperty] = new Tuple<RuntimeBlockProperty, PropertyForwarder>(runtimeBlockProperty, forwarder);
				runtimeBlock?.UpdateProperty(iDesignTimeBlockProperty);
			}
		}

		/// <summary>
		/// PropertyChanged is detached only for runtime properties, matching SubscribeProperties.
		/// The stored forwarder is detached from the runtime property it was attached to, then
		/// removed and disposed.
		/// </summary>
		private void UnsubscribeProperties(IList<IDesignTimeBlockProperty> properties)
		{
			for (int i = 0; i < properties.Count; i++)
			{
				IDesignTimeBlockProperty key = properties[i];
				if (key.Descriptor.IsRuntimeProperty)
				{
					key.PropertyChanged -= OnPropertyChanged;
				}
				if (propertyForwarders.TryGetValue(key, out Tuple<RuntimeBlockProperty, PropertyForwarder> value))
				{
					if (value.Item1 != null)
					{
						value.Item1.ValueChanged -= value.Item2.OnValueChanged;
						value.Item1.Prefixed -= value.Item2.OnPrefixChanged;
						value.Item1.Postfixed -= value.Item2.OnPostfixChanged;
					}
					propertyForwarders.Remove(key);
					value.Item2.Dispose();
				}
			}
		}

		private void OnPropertyChanged(object sender, DesignTimeBlockPropertyEventArgs e)
		{
			if (disposed)
			{
				throw new ObjectDisposedException("DataModel");
			}
			// The runtime block is found through the changed property's owner, not through the
			// sender; a missing block is ignored.
			IDesignTimeBlockProperty property = e.Property;
			RuntimeBlock runtimeBlock = runtimeModel.FindBlock(property.Owner.Id);
			runtimeBlock?.UpdateProperty(property);
		}

		/// <summary>
		/// Holds at most one callback. Notify invokes the callback and then clears it, so a second
		/// Notify, or a Notify with no callback set, does nothing. A null callback is rejected.
		/// </summary>
		private class InitializationNotifier : INotifyInitialized
		{
			private Action notificationCallback;

			public void SetNotificationCallback(Action callback)
			{
				notificationCallback = callback ?? throw new ArgumentNullException(nameof(callback));
			}

			public void Notify()
			{
				notificationCallback?.Invoke();
				notificationCallback = null;
			}
		}

		/// <summary>
		/// Copies runtime block state onto one design-time block. Dispose only sets a flag, after
		/// which every handler throws.
		/// </summary>
		private class BlockStateForwarder : IDisposable
		{
			private readonly IDesignTimeBlock block;

			private bool disposed;

			public BlockStateForwarder(IDesignTimeBlock block)
			{
				disposed = false;
				this.block = block ?? throw new ArgumentNullException(nameof(block));
			}

			public void Dispose()
			{
				disposed = true;
			}

			public void OnCalculationFailedChanged(object sender, ValueEventArgs<bool> e)
			{
				if (disposed)
				{
					throw new ObjectDisposedException(nameof(BlockStateForwarder));
				}
				block.CalculationFailed = e.Value;
			}

			public void OnBlockInformationChanged(object sender, ValueEventArgs<string> e)
			{
				if (disposed)
				{
					throw new ObjectDisposedException(nameof(BlockStateForwarder));
				}
				block.TargetDisplayName = e.Value;
			}

			/// <summary>
			/// Refreshes the block information only when the design-time block is one of the two
			/// time-based block types; for any other block this does nothing.
			/// </summary>
			public void OnScheduleCadenceUpdated(object sender, EventArgs e)
			{
				if (disposed)
				{
					throw new ObjectDisposedException(nameof(BlockStateForwarder));
				}
				(block as TimeTriggerDesignTimeBlock)?.UpdateBlockInformation();
				(block as TimeConditionDesignTimeBlock)?.UpdateBlockInformation();
			}
		}

		/// <summary>
		/// Copies one runtime data port's value, prefix and postfix onto a design-time data port,
		/// starting from the value passed to the constructor.
		/// </summary>
		private class DataPortForwarder : IDisposable
		{
			private readonly IDesignTimeDataPort port;

			private bool disposed;

			public DataPortForwarder(IDesignTimeDataPort port, object currentValue)
			{
				disposed = false;
				this.port = port ?? throw new ArgumentNullException(nameof(port));
				this.port.CurrentRuntimeValue = currentValue;
			}

			public void Dispose()
			{
				disposed = true;
			}

			public void OnValueChanged(object sender, ValueChangedEventArgs<object> e)
			{
				if (disposed)
				{
					throw new ObjectDisposedException(nameof(DataPortForwarder));
				}
				port.CurrentRuntimeValue = e.NewValue;
			}

			public void OnPrefixChanged(object sender, ValueEventArgs<string> e)
			{
				if (disposed)
				{
					throw new ObjectDisposedException(nameof(DataPortForwarder));
				}
				port.Prefix = e.Value;
			}

			public void OnPostfixChanged(object sender, ValueEventArgs<string> e)
			{
				if (disposed)
				{
					throw new ObjectDisposedException(nameof(DataPortForwarder));
				}
				port.Postfix = e.Value;
			}
		}

		/// <summary>
		/// Prefix and postfix are always copied back to the design-time property. The value is
		/// copied back only when the descriptor carries the runtime-to-design-time update
		/// attribute.
		/// </summary>
		private class PropertyForwarder : IDisposable
		{
			private readonly IDesignTimeBlockProperty property;

			private bool disposed;

			public PropertyForwarder(IDesignTimeBlockProperty property)
			{
				disposed = false;
				this.property = property ?? throw new ArgumentNullException(nameof(property));
			}

			public void Dispose()
			{
				disposed = true;
			}

			public void OnValueChanged(object sender, ValueEventArgs<object> e)
			{
				if (disposed)
				{
					throw new ObjectDisposedException(nameof(PropertyForwarder));
				}
				if (property.Descriptor.HasAttribute(BlockPropertyRuntimeToDesignTimeUpdateAttribute.AttributeID))
				{
					property.Value = e.Value;
				}
			}

			public void OnPrefixChanged(object sender, ValueEventArgs<string> e)
			{
				if (disposed)
				{
					throw new ObjectDisposedException(nameof(PropertyForwarder));
				}
				property.Prefix = e.Value;
			}

			public void OnPostfixChanged(object sender, ValueEventArgs<string> e)
			{
				if (disposed)
				{
					throw new ObjectDisposedException(nameof(PropertyForwarder));
				}
				property.Postfix = e.Value;
			}
		}
	}
}
