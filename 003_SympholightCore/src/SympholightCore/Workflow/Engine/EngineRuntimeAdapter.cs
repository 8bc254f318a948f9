#region Using statements
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Workflow;
using log4net;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;
using System;

using SympholightCore.Workflow.Blocks.Misc.Engine;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;

#endregion

namespace SympholightCore.Workflow.Engine {
	/// <summary>
	/// Creates and maintains a runtime model based on a design time model.
	/// </summary>
	internal sealed class EngineRuntimeAdapter : IDisposable {
		/// <summary>
		/// Initializes a new instance of the <see cref="EngineRuntimeAdapter"/> class.
		/// </summary>
		/// <param name="designTimeModel">The design time model.</param>
		/// <param name="runtimeModel">The runtime model.</param>
		/// <param name="performInitialConversion">if set to <c>true</c> [perform initial conversion].</param>
		public EngineRuntimeAdapter(IDesignTimeWorkflowModel designTimeModel, RuntimeWorkflowModel runtimeModel, bool performInitialConversion = true) {
			updateDependentEvents = false;

			this.designTimeModel = designTimeModel;
			this.runtimeModel = runtimeModel;

			IsActive = false;

			// The initial conversion runs before the design-time events are subscribed, so no
			// block-list event can interleave with it.
			if (performInitialConversion) {
				Activate();
			}

			designTimeModel.BlocksChanged += ProcessDesignTimeModel;
			designTimeModel.SilentUpdateEnded += ProcessDesignTimeModel;
		}
		/// <summary>
		/// Handles the SilentUpdateEnded event of the designTimeModel control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void ProcessDesignTimeModel(object sender, EventArgs e) {
			// The end of a silent update rebuilds the whole runtime model from scratch. Edits made while silent therefore never have to be replayed one
			// by one. The blocks are removed with their helpers first, so the rebuild adds them anew.
			foreach (RuntimeBlock block in new List<RuntimeBlock>(runtimeModel.Blocks.Values)) {
				RuntimeBlockRemoved(block);
			}
			runtimeModel.Clear();

			// Force update of runtime model to reflect quick updates during silent mode
			updateDependentEvents = true;
			ProcessDesignTimeModel(designTimeModel, new ListChangedEventArgs<IDesignTimeBlock>(null, designTimeModel.Blocks, ListAction.Insert));
			updateDependentEvents = false;

			// Every block now has its runtime counterpart, so both ends of each connection can be
			// found. ConnectionAddedToDesignTimeModel skips wires that are already connected, so a
			// wire seen from both of its ports is still connected once.
			for (int blockIndex = 0; blockIndex < designTimeModel.Blocks.Count; blockIndex++) {
				IDesignTimeBlock block = designTimeModel.Blocks[blockIndex];

				for (int portIndex = 0; portIndex < block.Ports.Count; portIndex++) {
					IDesignTimePort port = block.Ports[portIndex];

					ConnectionsChanged(port, new ListChangedEventArgs<IDesignTimeConnection>(null, port.Connections, ListAction.Insert));
				}
				// Connections for inputs
				for (int interchangeableInputIndex = 0; interchangeableInputIndex < block.InterchangeableInputs.Count; interchangeableInputIndex++) {
					IDesignTimePort p = (block.InterchangeableInputs[interchangeableInputIndex].CurrentContent as IDesignTimePort);
					// An input that currently holds a property has no connections.
					if (p != null) {
						ConnectionsChanged(p, new ListChangedEventArgs<IDesignTimeConnection>(null, p.Connections, ListAction.Insert));
					}
				}
			}

			// Initialization is requested only after all blocks, ports and wires are in place, so
			// no block starts from a half-built model.
			runtimeModel.RaiseModelUpdated();
		}

		/// <summary>
		/// Handles the <see cref="E:UpdateTransactionChanged" /> event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="ValueChangedEventArgs{System.Boolean}"/> instance containing the event data.</param>
		private void UnderConstructionChanged(object sender, ValueChangedEventArgs<bool> e) {
			RuntimeBlock runtimeBlock;

			DesignTimeBlock designTimeBlock = (DesignTimeBlock)sender;
			if (designTimeBlock == null) {
				logger.Error("FluxreaderEngine_BlockDesignStatusChanged: Null block!");
				return;
			}

			runtimeBlock = runtimeModel.FindBlock(designTimeBlock.Id);
			if (runtimeBlock == null) {
				logger.Error("FluxreaderEngine_BlockDesignStatusChanged: Runtime block with this UID not found!");
				return;
			}

			// A started transaction detaches the block's handlers so intermediate edits are not
			// mirrored. UpdateTransactionChanged stays attached, because UnregisterPropertyChanged
			// does not remove it, so the end of the transaction still arrives here.
			if (e.NewValue) {
				runtimeBlock.TransActionInProgress = true;
				UnregisterPropertyChanged(designTimeBlock);
			} else {
				RuntimeBlockRemoved(runtimeBlock);
				ProcessDesignTimeModel(this, new ListChangedEventArgs<IDesignTimeBlock>(null, new List<IDesignTimeBlock> {designTimeBlock}, ListAction.Insert));

				RegisterPropertyChanged(designTimeBlock);
				runtimeBlock.TransActionInProgress = false;
			}
		}
		/// <summary>
		/// Removes the block from the RuntimeModel.
		/// </summary>
		/// <param name="block">The RuntimeBlock to remove.</param>
		private void RuntimeBlockRemoved(RuntimeBlock block) {
			// Port helpers are detached first. Their handlers throw once disposed, so they must
			// not stay attached to the ports.
			RuntimeDataPortRemoved(block.Ports);

			// Remove block information helper
			OldRenderBlockInformationHelper blockInformationHelper = blockInformationHelpers[block.Id];
			blockInformationHelpers.Remove(block.Id);

			// Remove block events
			block.CalculationFailedChanged -= blockInformationHelper.CalculationFailedChanged;
			block.BlockInformationChanged -= blockInformationHelper.TargetChanged;
			FXBlockExecution executionBlock = block as FXBlockExecution;
			if (executionBlock != null) {
				executionBlock.ExecutionEnd -= blockInformationHelper.ExecutionEndChanged;
			}
			TriggeredBlockExecution ahBlock = block as TriggeredBlockExecution;
			if (ahBlock != null) {
				ahBlock.ExecutionEnd -= blockInformationHelper.ExecutionEndChanged;
			}

			// Remove runtime block
			runtimeModel.Remove(block);
		}
		/// <summary>
		/// Removes the runtime counterpart of a design time block.
		/// </summary>
		/// <param name="designTimeBlock">The design time block.</param>
		private void BlockRemovedFromDesignTimeModel(IDesignTimeBlock designTimeBlock) {
			UnregisterPropertyChanged(designTimeBlock);

			RuntimeBlock runtimeblock;
			runtimeModel.Blocks.TryGetValue(designTimeBlock.Id, out runtimeblock);
			if (runtimeblock != null) {
				// Remove runtime block
				RuntimeBlockRemoved(runtimeblock);
			}
		}
		/// <summary>
		/// Adds a runtime block to the RuntimeWorkflowModel based on a design time block.
		/// </summary>
		/// <param name="designTimeBlock">The design time block to be added.</param>
		/// <param name="notifyInitialized">The initialization notifier.</param>
		/// <returns>The runtime block, or NULL if not added.</returns>
		private RuntimeBlock BlockAddedToDesignTimeModel(IDesignTimeBlock designTimeBlock, INotifyInitialized notifyInitialized) {
			if (designTimeBlock == null) {
				return null;
			}

			// Add new runtime block
			RuntimeBlock runtimeBlock = runtimeModel.Create(notifyInitialized, designTimeBlock.Type, designTimeBlock.Id, designTimeBlock.SecurityToken, designTimeBlock.ScheduleMode, designTimeBlock.CollaborationInstance);
			// A null result is expected for blocks without a runtime implementation, so it is
			// logged only at debug level.
			if (runtimeBlock == null) {
				logger.DebugFormat("[{0} - {1}] No runtime conterpart in factory...", designTimeBlock.Id, designTimeBlock.DisplayName);
			} else {
				runtimeBlock.DisplayName = designTimeBlock.DisplayName;
			}

			// Helper forwarding block information to the design time block
			OldRenderBlockInformationHelper blockInformationHelper = new OldRenderBlockInformationHelper(designTimeBlock);

			if (runtimeBlock != null) {
				// Only ports the factory already created are typed here. Ports added later go
				// through RuntimeBlockAddPort.
				foreach (IDesignTimePort designTimePort in designTimeBlock.Ports) {
					// Update port datatype
					RuntimeDataPort runtimePort = runtimeBlock.FindPort(designTimePort.Identifier) as RuntimeDataPort;
					DynamicPortDescriptor dynamicPort = designTimePort.PortDescriptor as DynamicPortDescriptor;
					if (runtimePort != null && dynamicPort != null && ((IDesignTimeDataPort)designTimePort).CurrentDataType != runtimePort.DataType) {
						runtimeBlock.SwapPortInternal(((IDesignTimeDataPort)designTimePort).CurrentDataType, dynamicPort);
					}
				}

				// Hook up block with block information helper
				blockInformationHelpers.Add(runtimeBlock.Id, blockInformationHelper);
				// Each handler is removed before it is added, so a repeated hookup leaves exactly
				// one subscription.
				runtimeBlock.CalculationFailedChanged -= blockInformationHelper.CalculationFailedChanged;
				runtimeBlock.BlockInformationChanged -= blockInformationHelper.TargetChanged;
				runtimeBlock.CalculationFailedChanged += blockInformationHelper.CalculationFailedChanged;
				runtimeBlock.BlockInformationChanged += blockInformationHelper.TargetChanged;
				FXBlockExecution executionBlock = runtimeBlock as FXBlockExecution;
				if (executionBlock != null) {
					// Remove block events
					executionBlock.ExecutionEnd -= blockInformationHelper.ExecutionEndChanged;
					executionBlock.ExecutionEnd += blockInformationHelper.ExecutionEndChanged;
				}
				TriggeredBlockExecution ahBlock = runtimeBlock as TriggeredBlockExecution;
				if (ahBlock != null) {
					// Remove block events
					ahBlock.ExecutionEnd -= blockInformationHelper.ExecutionEndChanged;
					ahBlock.ExecutionEnd += blockInformationHelper.ExecutionEndChanged;
				}
			}
			return runtimeBlock;
		}
		/// <summary>
		/// Adds a port to the RuntimeWorkflowModel based on a design time port.
		/// </summary>
		/// <param name="designTimePort">The design time port.</param>
		/// <param name="runtimeBlock">The runtime block.</param>
		private void RuntimeBlockAddPort(RuntimeBlock runtimeBlock, IDesignTimePort designTimePort) {
			// Add new port
			DynamicPortDescriptor dynamicPort = designTimePort.PortDescriptor as DynamicPortDescriptor;
			// A dynamic port is created from the design-time data type. Other ports are created
			// from their descriptor and identifier.
			if (dynamicPort != null) {
				// The attributes on the design-time port are used only when they are an
				// IPortAttribute array. Otherwise the descriptor's defaults apply.
				runtimeBlock.AddPortInternal(((IDesignTimeDataPort)designTimePort).CurrentDataType, dynamicPort, (designTimePort.Attributes as IPortAttribute[]) ?? dynamicPort.Attributes);
			} else {
				runtimeBlock.AddPortInternal(designTimePort.PortDescriptor, designTimePort.Identifier, (designTimePort.Attributes as IPortAttribute[]) ?? designTimePort.PortDescriptor.Attributes);
			}
			// Update port mode
			IDesignTimeDataPort designTimeDataPort = designTimePort as IDesignTimeDataPort;
			// Only data ports carry a port mode.
			if (designTimeDataPort != null) {
				runtimeBlock.SetPortAccessMode(designTimePort.Identifier, designTimeDataPort.CurrentPortMode);
			}

			// Update port datatype
			RuntimePort runtimePort = runtimeBlock.FindPort(designTimePort.Identifier);
			if (runtimePort != null) {
				RuntimeDataPortAdded(new[] { runtimePort });
			}

			// During a full rebuild, peer blocks may still be missing, so wiring is deferred to
			// the caller.
			if (!updateDependentEvents) {
				// Connect already connected wires
				for (int connectionIndex = 0; connectionIndex < designTimePort.Connections.Count; connectionIndex++) {
					ConnectionAddedToDesignTimeModel(designTimePort.Connections[connectionIndex]);
				}
			}
		}
		/// <summary>
		/// Removes a port from the RuntimeModel.
		/// </summary>
		/// <param name="designTimePort">The design time port.</param>
		/// <param name="runtimeBlock">The runtime block.</param>
		private void RuntimeBlockRemovePort(RuntimeBlock runtimeBlock, IDesignTimePort designTimePort) {
			// The value helper is detached before the port goes away, so it is not left attached
			// to a removed port.
			RuntimePort runtimePort = runtimeBlock.FindPort(designTimePort.Identifier);
			if (runtimePort != null) {
				RuntimeDataPortRemoved(new[] { runtimePort });
			}

			// Remove port
			runtimeBlock.RemovePortInternal(designTimePort.PortDescriptor);
		}
		/// <summary>
		/// Hooks up to events of a design time block.
		/// </summary>
		private void RegisterPropertyChanged(IDesignTimeBlock block) {
			// Every handler is removed before it is added, so registering the same block twice
			// leaves exactly one subscription per event.
			block.PropertiesChanged -= PropertiesChanged;
			block.PortsChanged -= PortsChanged;
			block.InterchangeableInputsChanged -= InterchangeableInputsChanged;
			block.TargetIdChanged -= TargetContentPropertyChanged;
			block.IsTargetValidChanged -= TargetContentPropertyChanged;
			block.ScheduleModeChanged -= DesignTimeBlockScheduleModeChanged;
			block.CollaborationInstanceChanged -= DesignTimeBlockCollaborationInstanceChanged;
			block.DisplayNameChanged -= DesignTimeBlockDisplayNameChanged;
			block.UpdateTransactionChanged -= UnderConstructionChanged;

			block.PropertiesChanged += PropertiesChanged;
			block.PortsChanged += PortsChanged;
			block.InterchangeableInputsChanged += InterchangeableInputsChanged;
			block.TargetIdChanged += TargetContentPropertyChanged;
			block.IsTargetValidChanged += TargetContentPropertyChanged;
			block.ScheduleModeChanged += DesignTimeBlockScheduleModeChanged;
			block.CollaborationInstanceChanged += DesignTimeBlockCollaborationInstanceChanged;
			block.DisplayNameChanged += DesignTimeBlockDisplayNameChanged;
			block.UpdateTransactionChanged += UnderConstructionChanged;

			// The handlers on the block's properties, ports and interchangeable inputs are
			// attached here as well. A freshly registered block therefore mirrors nested changes
			// too.
			PropertiesAdded(block.Properties);
			PortsAdded(block.Ports);
			AddInterchangeableInput(block.InterchangeableInputs);
		}
		/// <summary>
		/// Unsubscribes from events (memory leak prevention) of a design time block.
		/// </summary>
		private void UnregisterPropertyChanged(IDesignTimeBlock block) {
			block.PropertiesChanged -= PropertiesChanged;
			block.PortsChanged -= PortsChanged;
			block.InterchangeableInputsChanged -= InterchangeableInputsChanged;
			block.TargetIdChanged -= TargetContentPropertyChanged;
			block.IsTargetValidChanged -= TargetContentPropertyChanged;
			// UpdateTransactionChanged is kept on purpose, so the block can be rebuilt when its
			// transaction ends.
			block.DisplayNameChanged -= DesignTimeBlockDisplayNameChanged;
			block.ScheduleModeChanged -= DesignTimeBlockScheduleModeChanged;
			block.CollaborationInstanceChanged -= DesignTimeBlockCollaborationInstanceChanged;
			
			PropertiesRemoved(block.Properties);
			PortsRemoved(block.Ports);
			RemoveInterchangeableInput(block.InterchangeableInputs);
		}
		/// <summary>
		/// Designs the time block display name changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ValueChangedEventArgs{System.String}" /> instance containing the event data.</param>
		private void DesignTimeBlockDisplayNameChanged(object sender, ValueChangedEventArgs<string> e) {
			IDesignTimeBlock dBlock = sender as IDesignTimeBlock;
			if (dBlock != null) {
				RuntimeBlock rtBlock = runtimeModel.FindBlock(dBlock.Id);
				if (rtBlock != null) {
					rtBlock.DisplayName = e.NewValue;
				}
			}
		}

		/// <summary>
		/// True only while ProcessDesignTimeModel rebuilds from the silent-update or block-list
		/// event. It suppresses connection wiring per port.
		/// </summary>
		private bool updateDependentEvents;

		/// <summary>
		/// Target id changed to different block.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ValueChangedEventArgs{System.String}" /> instance containing the event data.</param>
		private void TargetContentPropertyChanged(object sender, ValueChangedEventArgs<string> e) {
			IDesignTimeBlock dBlock = sender as IDesignTimeBlock;
			if (dBlock != null) {
				RuntimeBlock rtBlock = runtimeModel.FindBlock(dBlock.Id);
				if (rtBlock != null) {
					rtBlock.TargetId = e.NewValue;
				}
			}
		}
		/// <summary>
		/// Target validity changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ValueChangedEventArgs{System.Boolean}" /> instance containing the event data.</param>
		private void TargetContentPropertyChanged(object sender, ValueChangedEventArgs<bool> e) {
			IDesignTimeBlock dBlock = sender as IDesignTimeBlock;
			if (dBlock != null) {
				RuntimeBlock rtBlock = runtimeModel.FindBlock(dBlock.Id);
				if (rtBlock != null) {
					rtBlock.IsTargetValid = e.NewValue;
				}
			}
		}
		/// <summary>
		/// Handles the CollectionChanged event of the DesignTimeModel control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="ListChangedEventArgs{IDesignTimeBlock}"/> instance containing the event data.</param>
		private void ProcessDesignTimeModel(object sender, ListChangedEventArgs<IDesignTimeBlock> e) {

			// Calls after disposal throw instead of touching a runtime model that is no longer
			// owned.
			if (disposed) throw new ObjectDisposedException("EngineRuntimeAdapter");

			// While the adapter is inactive, changes to the design-time block list are ignored
			// entirely.
			if (IsActive) {
				switch (e.Action) {
					case ListAction.Insert: {
						for (int index = 0; index < e.NewItems.Count; index++) {
							IDesignTimeBlock designTimeBlock = e.NewItems[index];
							RegisterPropertyChanged(designTimeBlock);
							// Added raw block without content
							OldRenderBlockInitializer oLERenderBlockInitializer = new OldRenderBlockInitializer();
							RuntimeBlock block = BlockAddedToDesignTimeModel(designTimeBlock, oLERenderBlockInitializer);

							// Blocks without a runtime counterpart keep their design-time
							// subscriptions but get no further synchronization.
							if (block == null) {
								continue;
							}

							// ### Synchronize the runtime block with the design time block
							// # Ports, remove illegal
							for (int rtPortIndex = block.Ports.Count - 1; rtPortIndex >= 0; rtPortIndex--) {
								// Cache
								RuntimePort rtPort = block.Ports[rtPortIndex];
								IDesignTimePort dtPort = designTimeBlock.GetPort(rtPort.PortDescriptor);
								IDesignTimeInterchangeableInput dtInterchangePort = designTimeBlock.FindInputByIdentifier(rtPort.Identifier);
								// A runtime port survives only if the design-time block has it as
								// a regular port or as an interchangeable input.
								if (dtPort == null && dtInterchangePort == null) {
									// Remove, not present in design time port
									block.RemovePortInternal(rtPort.PortDescriptor);
								} else {
									// Fixed ports are assumed to be data ports. The casts throw
									// InvalidCastException for any other kind.
									if (rtPort.PortDescriptor.PortClass == PortClass.DataPort) {
										RuntimeDataPort rtDataPort = (RuntimeDataPort)rtPort;
										IDesignTimeDataPort dtDataPort;
										if (dtPort != null) {
											dtDataPort = (IDesignTimeDataPort)dtPort;
										} else {
											// The port was matched through an interchangeable
											// input, so its data port is that input's current
											// content.
											dtDataPort = (IDesignTimeDataPort)dtInterchangePort.CurrentContent;
										}

										// Only a dynamic port takes the design-time type; a fixed one keeps the type
										// its block was made with, as in BlockAddedToDesignTimeModel.
										DynamicPortDescriptor dynamicPort = rtPort.PortDescriptor as DynamicPortDescriptor;
										if (dynamicPort != null && dtDataPort.CurrentDataType != rtDataPort.DataType) {
											block.SwapPortInternal(dtDataPort.CurrentDataType, dynamicPort);
										}
									}
								}
							}

							// # Properties, remove illegal
							for (int propIndex = block.Properties.Count - 1; propIndex >= 0; propIndex--) {
								RuntimeBlockProperty prop = block.Properties[propIndex];

								IDesignTimeBlockProperty dtProp = designTimeBlock.GetProperty(prop.Descriptor);
								IDesignTimeInterchangeableInput dtInterchangeProperty = designTimeBlock.FindInputByIdentifier(prop.Identifier);

								if (dtProp == null && dtInterchangeProperty == null) {
									block.RemovePropertyInternal(prop.Descriptor);
								} else if (dtProp != null) {
									// A property whose design-time type differs from the runtime
									// descriptor is removed rather than converted.
									if (dtProp.CurrentDataType != prop.Descriptor.Type) {
										block.RemovePropertyInternal(prop.Descriptor);
									}
								}
							}
							// Port Datatype/Binding added
							RuntimeBlockAddPorts(block, (IList)designTimeBlock.Ports);
							AddInterchangeableInput(block, (IList)designTimeBlock.InterchangeableInputs);

							RuntimeBlockAddProperties(block, designTimeBlock.Properties);

							// Notify block initializer that it is done and can be initialized now
							oLERenderBlockInitializer.InitializationStep();
						}
					}
						// Handled actions return here, so only unhandled ones reach the debug log
						// below.
						return;
					case ListAction.Remove: {
						for (int index = 0; index < e.OldItems.Count; index++) {
							BlockRemovedFromDesignTimeModel(e.OldItems[index]);
						}
					}
						return;
				}

				logger.Debug("FluxreaderEngine.OnDesignBlockModelUpdated: Not handled: " + e.Action.ToString());
			}
		}
		/// <summary>
		/// Handles the InterchangeableInputsChanged event of a design time block.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
		private void InterchangeableInputsChanged(object sender, NotifyCollectionChangedEventArgs e) {
			if (disposed) throw new ObjectDisposedException("EngineRuntimeAdapter");
			// Handlers for content changes follow the input collection: removed inputs are
			// detached and new inputs are attached before the runtime block is updated.
			if (e.OldItems != null) {
				for (int index = 0; index < e.OldItems.Count; index++) {
					IDesignTimeInterchangeableInput input = (IDesignTimeInterchangeableInput)e.OldItems[index];
					input.CurrentContentChanged -= CurrentContentChanged;
				}
			}
			if (e.NewItems != null) {
				for (int index = 0; index < e.NewItems.Count; index++) {
					IDesignTimeInterchangeableInput input = (IDesignTimeInterchangeableInput)e.NewItems[index];
					input.CurrentContentChanged += CurrentContentChanged;
				}
			}
			DoCollectionChangedAction(sender, e, AddInterchangeableInput, RemoveInterchangeableInput);
		}
		/// <summary>
		/// Handles the PortsChanged event of a design time block.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
		private void PortsChanged(object sender, NotifyCollectionChangedEventArgs e) {
			if (disposed) throw new ObjectDisposedException("EngineRuntimeAdapter");
			DoCollectionChangedAction(sender, e, RuntimeBlockAddPorts, RuntimeBlockRemovePorts);
		}
		/// <summary>
		/// Handles the PropertiesChanged event of a design time block.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
		private void PropertiesChanged(object sender, NotifyCollectionChangedEventArgs e) {
			if (disposed) throw new ObjectDisposedException("EngineRuntimeAdapter");
			DoCollectionChangedAction(sender, e, RuntimeBlockAddProperties, RuntimeBlockRemoveProperties);
		}
		/// <summary>
		/// Performs the collection changed action of the specialized collection.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
		/// <param name="addMethod">The add method.</param>
		/// <param name="removeMethod">The remove method.</param>
		private void DoCollectionChangedAction(object sender, NotifyCollectionChangedEventArgs e, Action<RuntimeBlock, IList> addMethod, Action<RuntimeBlock, IList> removeMethod) {

			IDesignTimeBlock designTimeBlock = sender as IDesignTimeBlock;
			if (designTimeBlock != null) {
				RuntimeBlock runtimeBlock = runtimeModel.FindBlock(designTimeBlock.Id);
				if (runtimeBlock != null) {
					switch (e.Action) {
						case NotifyCollectionChangedAction.Add:
							addMethod(runtimeBlock, e.NewItems);
							break;
						case NotifyCollectionChangedAction.Remove:
							removeMethod(runtimeBlock, e.OldItems);
							break;
						case NotifyCollectionChangedAction.Replace:
							removeMethod(runtimeBlock, e.OldItems);
							addMethod(runtimeBlock, e.NewItems);
							break;
						default: {
							// The type name in the log comes from the first new item, or else the
							// first old one.
							string typeName = "Type not found!";
							if (e.NewItems != null && e.NewItems.Count > 0) {
								typeName = e.NewItems[0].GetType().Name;
							} else if (e.OldItems != null && e.OldItems.Count > 0) {
								typeName = e.OldItems[0].GetType().Name;
							}
							logger.Debug("DoCollectionChangedAction: Not handled: " + e.Action.ToString() + " of type: " + typeName);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// An interchangeable input contributes either a port or a property to the runtime block,
		/// depending on its current content type.
		/// </summary>
		private void AddInterchangeableInput(RuntimeBlock runtimeBlock, IList content) {
			for (int index = 0; index < content.Count; index++) {
				IDesignTimeInterchangeableInput input = content[index] as IDesignTimeInterchangeableInput;
				if (input != null) {
					if (input.CurrentContentType == InterchangeableInputType.Port) {
						RuntimeBlockAddPort(runtimeBlock, (IDesignTimePort)input.CurrentContent);
						// Subscribe to port changes
						PortsAdded(new List<IDesignTimePort> { (IDesignTimePort)input.CurrentContent });
					} else if (input.CurrentContentType == InterchangeableInputType.Property) {
						IDesignTimeBlockProperty prop = ((IDesignTimeBlockProperty)input.CurrentContent);
						// An input set to Property is not among the block type's properties, so the
						// runtime block gets it here, as a port input gets its port.
						(runtimeBlock.GetProperty(prop.Descriptor) ?? runtimeBlock.AddProperty(prop.Descriptor))?.UpdatePropertyFromDesignTime(prop);
						// Subscribe for runtime changes
						PropertiesAdded(new List<IDesignTimeBlockProperty> { (IDesignTimeBlockProperty)input.CurrentContent });
					}
				}
			}
		}

		/// <summary>
		/// Mirrors AddInterchangeableInput. Design-time subscriptions are dropped before the
		/// runtime port or property is removed.
		/// </summary>
		private void RemoveInterchangeableInput(RuntimeBlock runtimeBlock, IList content) {
			for (int index = 0; index < content.Count; index++) {
				IDesignTimeInterchangeableInput input = content[index] as IDesignTimeInterchangeableInput;
				if (input != null) {
					if (input.CurrentContentType == InterchangeableInputType.Port) {
						IDesignTimePort port = (IDesignTimePort)input.CurrentContent;
						// Unsubscribe from port changes
						PortsRemoved(new List<IDesignTimePort> { port });

						RuntimePort runtimePort = runtimeBlock.FindPort(port.Identifier);
						if (runtimePort != null) {
							RuntimeDataPortRemoved(new[] { runtimePort });
						}
						runtimeBlock.RemovePortInternal(((IDesignTimePort)input.CurrentContent).PortDescriptor);
					} else if (input.CurrentContentType == InterchangeableInputType.Property) {
						// Unsubscribe from runtime changes
						PropertiesRemoved(new List<IDesignTimeBlockProperty> { (IDesignTimeBlockProperty)input.CurrentContent });

						runtimeBlock.RemovePropertyInternal(((IDesignTimeBlockProperty)input.CurrentContent).Descriptor);
					}
				}
			}
		}

		private void RuntimeBlockAddPorts(RuntimeBlock runtimeBlock, IList content) {
			for (int index = 0; index < content.Count; index++) {
				IDesignTimePort input = content[index] as IDesignTimePort;
				if (input != null) {
					RuntimeBlockAddPort(runtimeBlock, input);
					// Subscribe to port changes
					PortsAdded(new List<IDesignTimePort> { input });
				}
			}
		}

		private void RuntimeBlockRemovePorts(RuntimeBlock runtimeBlock, IList content) {
			for (int index = 0; index < content.Count; index++) {
				IDesignTimePort input = content[index] as IDesignTimePort;
				if (input != null) {
					RuntimePort runtimePort = runtimeBlock.FindPort(input.Identifier);
					if (runtimePort != null) {
						RuntimeDataPortRemoved(new[] { runtimePort });
					}
					runtimeBlock.RemovePortInternal(input.PortDescriptor);
					// Unsubscribe from events
					PortsRemoved(new List<IDesignTimePort> { input });
				}
			}
		}

		private void RuntimeBlockAddProperties(RuntimeBlock runtimeBlock, IList content) {
			for (int index = 0; index < content.Count; index++) {
				IDesignTimeBlockProperty input = content[index] as IDesignTimeBlockProperty;
				if (input != null) {
					(runtimeBlock.GetProperty(input.Descriptor) ?? runtimeBlock.AddProperty(input.Descriptor))?.UpdatePropertyFromDesignTime(input);

					// Subscribe for runtime changes
					PropertiesAdded(new List<IDesignTimeBlockProperty> { input });
				}
			}
		}

		private void RuntimeBlockRemoveProperties(RuntimeBlock runtimeBlock, IList content) {
			for (int index = 0; index < content.Count; index++) {
				IDesignTimeBlockProperty input = content[index] as IDesignTimeBlockProperty;
				if (input != null) {
					runtimeBlock.RemovePropertyInternal(input.Descriptor);
					// Unsubscribe from runtime changes
					PropertiesRemoved(new List<IDesignTimeBlockProperty> { input });
				}
			}
		}

		/// <summary>
		/// Attaches the design-time handlers only. No runtime ports or properties are created here.
		/// </summary>
		private void AddInterchangeableInput(IList<IDesignTimeInterchangeableInput> content) {
			for (int index = 0; index < content.Count; index++) {
				IDesignTimeInterchangeableInput input = content[index];

				// Removing before adding keeps a single subscription when the same input is
				// registered twice.
				input.CurrentContentChanged -= CurrentContentChanged;
				input.CurrentContentChanged += CurrentContentChanged;

				if (input.CurrentContentType == InterchangeableInputType.Port) {
					PortsAdded(new List<IDesignTimePort> { (IDesignTimePort)input.CurrentContent });
				} else if (input.CurrentContentType == InterchangeableInputType.Property) {
					PropertiesAdded(new List<IDesignTimeBlockProperty> { (IDesignTimeBlockProperty)input.CurrentContent });
				}
			}
		}

		/// <summary>
		/// Detaches the design-time handlers only. The runtime block is left unchanged.
		/// </summary>
		private void RemoveInterchangeableInput(IList<IDesignTimeInterchangeableInput> content) {
			for (int index = 0; index < content.Count; index++) {
				IDesignTimeInterchangeableInput input = content[index];

				input.CurrentContentChanged -= CurrentContentChanged;
				if (input.CurrentContentType == InterchangeableInputType.Port) {
					PortsRemoved(new List<IDesignTimePort> { (IDesignTimePort)input.CurrentContent });
				} else if (input.CurrentContentType == InterchangeableInputType.Property) {
					PropertiesRemoved(new List<IDesignTimeBlockProperty> { (IDesignTimeBlockProperty)input.CurrentContent });
				}
			}
		}

		/// <summary>
		/// Currents the content changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ValueChangedEventArgs{IInterchangeableInputContent}"/> instance containing the event data.</param>
		private void CurrentContentChanged(object sender, ValueChangedEventArgs<IInterchangeableInputContent> e) {
			// Handles an interchangeable input switching its content. The runtime block is updated
			// first, then the handlers move from the old content to the new.
			if (disposed) throw new ObjectDisposedException("EngineRuntimeAdapter");

			IDesignTimeInterchangeableInput input = sender as IDesignTimeInterchangeableInput;
			if (input != null) {
				// The runtime block is looked up through the owner of the new content.
				RuntimeBlock runtimeBlock = runtimeModel.FindBlock(input.CurrentContent.Owner.Id);
				if (runtimeBlock != null && !UpdateContent(runtimeBlock, e.OldValue, e.NewValue)) {
					logger.DebugFormat("CurrentContentChanged: Couldn't update interchangable input for block {0}: {1} {2} -> {3} ", runtimeBlock.Id, input.Identifier, e.OldValue, e.NewValue);
				}

				IDesignTimePort oldDtPort = e.OldValue as IDesignTimePort;
				if (oldDtPort != null) {
					// Drain old port
					IDesignTimePort port = oldDtPort;
					PortsRemoved(new List<IDesignTimePort> { port });
				} else {
					IDesignTimeBlockProperty oldDtProperty = e.OldValue as IDesignTimeBlockProperty;
					if (oldDtProperty != null) {
						// Drain old property
						PropertiesRemoved(new List<IDesignTimeBlockProperty> { oldDtProperty });
					}
				}

				// Update port
				if (input.CurrentContentType == InterchangeableInputType.Port) {
					IDesignTimePort port = (IDesignTimePort)e.NewValue;
					PortsAdded(new List<IDesignTimePort> { port });
				} else {
					IDesignTimeBlockProperty prop = (IDesignTimeBlockProperty)e.NewValue;
					PropertiesAdded(new List<IDesignTimeBlockProperty> { prop });
				}
			}
		}

		/// <summary>
		/// Swaps runtime content for the four combinations of port and property. The work runs
		/// inside UpdateInterchangeableInput. Returns false when a side is null or of another type,
		/// and then nothing is changed.
		/// </summary>
		private bool UpdateContent(RuntimeBlock runtimeBlock, IInterchangeableInputContent oldContent,
			IInterchangeableInputContent newContent) {
			bool handled = false;
			IDesignTimePort newPort = newContent as IDesignTimePort;
			IDesignTimePort oldPort = oldContent as IDesignTimePort;
			IDesignTimeBlockProperty newProp = newContent as IDesignTimeBlockProperty;
			IDesignTimeBlockProperty oldProp = oldContent as IDesignTimeBlockProperty;
			if (oldPort != null && newProp != null) {
				// Port -> Prop
				runtimeBlock._Call(delegate {
					// Remove Port
					RuntimeBlockRemovePort(runtimeBlock, oldPort);

					// Add or update Prop
					(runtimeBlock.GetProperty(newProp.Descriptor) ?? runtimeBlock.AddProperty(newProp.Descriptor))?.UpdatePropertyFromDesignTime(newProp);
				});
				handled = true;
			} else {
				if (oldProp != null && newPort != null) {
					// Prop -> Port
					runtimeBlock._Call(delegate {
						// Remove Prop
						runtimeBlock.RemovePropertyInternal(oldProp.Descriptor);

						// The new port is added with its existing wires, unless a full rebuild is
						// running.
						RuntimeBlockAddPort(runtimeBlock, newPort);
					});
					handled = true;
				} else {
					if (oldPort != null && newPort != null) {
						// OldDataPort -> NewDataPort
						runtimeBlock._Call(delegate {
							RuntimeBlockRemovePort(runtimeBlock, oldPort);
							runtimeBlock.RemovePortInternal(oldPort.PortDescriptor);
							// Update Port
							RuntimeBlockAddPort(runtimeBlock, newPort);
						});
						handled = true;
					} else {
						if (oldProp != null && newProp != null) {
							// Prop -> Prop
							runtimeBlock._Call(delegate {
								// Update Prop
								runtimeBlock.RemovePropertyInternal(oldProp.Descriptor);
								(runtimeBlock.GetProperty(newProp.Descriptor) ?? runtimeBlock.AddProperty(newProp.Descriptor))?.UpdatePropertyFromDesignTime(newProp);
							});
							handled = true;
						}
					}
				}
			}
			return handled;
		}

		/// <summary>
		/// Designs the time ports added.
		/// </summary>
		/// <param name="newItems">The new items.</param>
		private void PortsAdded(IList<IDesignTimePort> newItems) {
			foreach (IDesignTimePort designTimePort in newItems) {
				designTimePort.ConnectionsChanged -= ConnectionsChanged;
				designTimePort.AttributeChanged -= PortAttributeChanged;
				designTimePort.ConnectionsChanged += ConnectionsChanged;
				designTimePort.AttributeChanged += PortAttributeChanged;

				IDesignTimeDataPort dt = designTimePort as IDesignTimeDataPort;
				if (dt != null) {
					dt.DataTypeChanged -= DesignTimePortUpdatedToRuntimeTypeChanged;
					dt.PortModeChanged -= DesignTimePortModeChanged;
					dt.DataTypeChanged += DesignTimePortUpdatedToRuntimeTypeChanged;
					dt.PortModeChanged += DesignTimePortModeChanged;
				}

				IDesignTimeEventInPort eventIn = designTimePort as IDesignTimeEventInPort;
				if (eventIn != null) {
					eventIn.InputEventExecutionRequested -= DesignTimeInputEventExecutionRequested;
					eventIn.InputEventExecutionRequested += DesignTimeInputEventExecutionRequested;
				}

				IDesignTimeEventOutPort eventOut = designTimePort as IDesignTimeEventOutPort;
				if (eventOut != null) {
					eventOut.OutputEventExecutionRequested -= DesignTimeOutputEventExecutionRequested;
					eventOut.OutputEventExecutionRequested += DesignTimeOutputEventExecutionRequested;
				}
			}
		}
		/// <summary>
		/// Designs the time output_ event execution requested.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
		private void DesignTimeOutputEventExecutionRequested(object sender, EventArgs e) {
			IDesignTimeEventOutPort dtPort = sender as IDesignTimeEventOutPort;
			if (dtPort != null) {
				RuntimeBlock rtBlock = runtimeModel.FindBlock(dtPort.Owner.Id);
				if (rtBlock != null) {
					RuntimeEventOutPort rtPort = rtBlock.FindPort(dtPort.Identifier) as RuntimeEventOutPort;
					if (rtPort != null) {
						rtPort.Trigger();
					}
				}
			}
		}
		/// <summary>
		/// Designs the time input_ event execution requested.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
		private void DesignTimeInputEventExecutionRequested(object sender, EventArgs e) {
			IDesignTimeEventInPort dtPort = sender as IDesignTimeEventInPort;
			if (dtPort != null) {
				RuntimeBlock rtBlock = runtimeModel.FindBlock(dtPort.Owner.Id);
				if (rtBlock != null) {
					RuntimeEventInPort rtPort = rtBlock.FindPort(dtPort.Identifier) as RuntimeEventInPort;
					if (rtPort != null) {
						rtPort.ReceiveEvent(null);
					}
				}
			}
		}
		/// <summary>
		/// Designs the time ports removed.
		/// </summary>
		/// <param name="newItems">The new items.</param>
		private void PortsRemoved(IList<IDesignTimePort> newItems) {
			foreach (IDesignTimePort designTimePort in newItems) {
				designTimePort.ConnectionsChanged -= ConnectionsChanged;
				designTimePort.AttributeChanged -= PortAttributeChanged;

				IDesignTimeDataPort dt = designTimePort as IDesignTimeDataPort;
				if (dt != null) {
					dt.DataTypeChanged -= DesignTimePortUpdatedToRuntimeTypeChanged;
					dt.PortModeChanged -= DesignTimePortModeChanged;
				}
				IDesignTimeEventInPort eventIn = designTimePort as IDesignTimeEventInPort;
				if (eventIn != null) {
					eventIn.InputEventExecutionRequested -= DesignTimeInputEventExecutionRequested;
				}

				IDesignTimeEventOutPort eventOut = designTimePort as IDesignTimeEventOutPort;
				if (eventOut != null) {
					eventOut.OutputEventExecutionRequested -= DesignTimeOutputEventExecutionRequested;
				}
			}
		}
		/// <summary>
		/// Handles the ConnectionsChanged event of a design time port.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ListChangedEventArgs{IDesignTimeConnection}"/> instance containing the event data.</param>
		private void ConnectionsChanged(object sender, ListChangedEventArgs<IDesignTimeConnection> e) {
			// Only Insert and Remove change wiring. Other actions are only logged.
			switch (e.Action) {
				case ListAction.Insert:
					for (int index = 0; index < e.NewItems.Count; index++) {
						ConnectionAddedToDesignTimeModel(e.NewItems[index]);
					}
					break;
				case ListAction.Remove:
					for (int index = 0; index < e.OldItems.Count; index++) {
						ConnectionRemovedFromDesignTimeModel(e.OldItems[index]);
					}
					break;
				default:
					logger.Debug("ConnectionsChanged: Not handled: " + e.Action.ToString());
					break;
			}
		}
		/// <summary>
		/// Forwards a changed port attribute to the runtime port.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="AttributeChangedEventArgs"/> instance containing the event data.</param>
		private void PortAttributeChanged(object sender, AttributeChangedEventArgs e) {
			// Copies only the value of an attribute the runtime port already has. Missing blocks,
			// ports or attributes are logged at debug level and skipped.
			if (disposed) throw new ObjectDisposedException("EngineRuntimeAdapter");

			IDesignTimePort dtPort = (IDesignTimePort)sender;
			RuntimeBlock rtBlock = runtimeModel.FindBlock(dtPort.Owner.Id);
			if (rtBlock == null) {
				logger.DebugFormat("PortAttributeChanged: Attribute {0} of block {1}: runtime block not found.", e.Attribute.Name, dtPort.Owner.DisplayName);
				return;
			}

			RuntimePort rtPort = rtBlock.FindPort(dtPort.Identifier);
			if (rtPort == null) {
				logger.DebugFormat("PortAttributeChanged: Attribute {0} of block {1}: runtime port {2} not found.", e.Attribute.Name, dtPort.Owner.DisplayName, dtPort.Identifier);
				return;
			}

			IPortAttribute attribute = rtPort.GetAttribute(e.Attribute.ID);
			if (attribute == null) {
				logger.DebugFormat("PortAttributeChanged: Attribute {0} of block {1}: attribute not found at runtime port {2}.", e.Attribute.Name, dtPort.Owner.DisplayName, dtPort.Identifier);
				return;
			}
			attribute.Value = e.Attribute.Value;
		}
		/// <summary>
		/// Connects the runtime ports of a design time connection.
		/// </summary>
		/// <param name="connection">The design time connection.</param>
		private void ConnectionAddedToDesignTimeModel(IDesignTimeConnection connection) {
			if (disposed) throw new ObjectDisposedException("EngineRuntimeAdapter");

			RuntimeBlock inBlock = runtimeModel.FindBlock(connection.InPort.Owner.Id);
			RuntimeBlock outBlock = runtimeModel.FindBlock(connection.OutPort.Owner.Id);
			if (inBlock != null && outBlock != null) {
				// IsConnected is checked first, so an existing wire is not connected twice. A
				// failure is logged only when a new connection was attempted.
				if (!inBlock.IsPortConnectedTo(connection.InPort.Identifier, outBlock, connection.OutPort.Identifier) && !inBlock.Connect(connection.InPort.Identifier, outBlock, connection.OutPort.Identifier)) {
					logger.DebugFormat("ConnectionAdded: Couldn't connect {0}.{1} with {2}.{3}.", inBlock.Id, connection.InPort.Identifier, outBlock.Id, connection.OutPort.Identifier);
				}
			} else if (inBlock == null && outBlock == null) {
				logger.DebugFormat("ConnectionAdded: Runtime blocks {0} and {1} not found.", connection.InPort.Owner.Id, connection.OutPort.Owner.Id);
			} else if (inBlock == null) {
				logger.DebugFormat("ConnectionAdded: Runtime block {0} of the in port not found.", connection.InPort.Owner.Id);
			} else {
				logger.DebugFormat("ConnectionAdded: Runtime block {0} of the out port not found.", connection.OutPort.Owner.Id);
			}
		}
		/// <summary>
		/// Disconnects the runtime ports of a design time connection.
		/// </summary>
		/// <param name="connection">The design time connection.</param>
		private void ConnectionRemovedFromDesignTimeModel(IDesignTimeConnection connection) {
			if (disposed) throw new ObjectDisposedException("EngineRuntimeAdapter");

			RuntimeBlock inBlock = runtimeModel.FindBlock(connection.InPort.Owner.Id);
			RuntimeBlock outBlock = runtimeModel.FindBlock(connection.OutPort.Owner.Id);
			if (inBlock != null && outBlock != null) {
				// Only an existing runtime wire is disconnected. A missing one counts as already
				// removed.
				if (inBlock.IsPortConnectedTo(connection.InPort.Identifier, outBlock, connection.OutPort.Identifier) && !inBlock.Disconnect(connection.InPort.Identifier, outBlock, connection.OutPort.Identifier)) {
					logger.DebugFormat("ConnectionRemoved: Couldn't disconnect {0}.{1} from {2}.{3}.", inBlock.Id, connection.InPort.Identifier, outBlock.Id, connection.OutPort.Identifier);
				}
			} else if (inBlock == null && outBlock == null) {
				logger.DebugFormat("ConnectionRemoved: Runtime blocks {0} and {1} not found.", connection.InPort.Owner.Id, connection.OutPort.Owner.Id);
			} else if (inBlock == null) {
				logger.DebugFormat("ConnectionRemoved: Runtime block {0} of the in port not found.", connection.InPort.Owner.Id);
			} else {
				logger.DebugFormat("ConnectionRemoved: Runtime block {0} of the out port not found.", connection.OutPort.Owner.Id);
			}
		}
		/// <summary>
		/// Designs the time block collaboration instance changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ValueChangedEventArgs{System.Guid}" /> instance containing the event data.</param>
		private void DesignTimeBlockCollaborationInstanceChanged(object sender, ValueChangedEventArgs<Guid> e) {
			IDesignTimeBlock dtBlock = sender as IDesignTimeBlock;
			if (dtBlock != null) {
				RuntimeBlock rtBlock = runtimeModel.FindBlock(dtBlock.Id);
				if (rtBlock != null) {
					// The collaboration instance of the design-time block is stored as the runtime
					// schedule instance.
					rtBlock.ScheduleInstance = e.NewValue;
				}
			}
		}
		/// <summary>
		/// Designs the time block schedule mode changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ValueChangedEventArgs{WorkflowScheduleModes}" /> instance containing the event data.</param>
		private void DesignTimeBlockScheduleModeChanged(object sender, ValueChangedEventArgs<WorkflowScheduleModes> e) {
			IDesignTimeBlock dtBlock = sender as IDesignTimeBlock;
			if (dtBlock != null) {
				RuntimeBlock rtBlock = runtimeModel.FindBlock(dtBlock.Id);
				if (rtBlock != null) {
					rtBlock.ScheduleMode = e.NewValue;
				}
			}
		}
		/// <summary>
		/// Subscribes to changes of the runtime properties and updates their current values.
		/// </summary>
		private void PropertiesAdded(IList<IDesignTimeBlockProperty> properties) {
			for (int index = 0; index < properties.Count; index++) {
				IDesignTimeBlockProperty property = properties[index];
				// Only properties flagged as runtime properties are mirrored. All others are
				// ignored here and in PropertiesRemoved.
				if (property.Descriptor.IsRuntimeProperty) {
					// Avoid multiple subscriptions
					property.PropertyChanged -= DesignTimeBlockPropertyChanged;
					property.PropertyChanged += DesignTimeBlockPropertyChanged;

					RuntimeBlock rtBlock = runtimeModel.FindBlock(property.Owner.Id);
					RuntimeBlockProperty runtimeBlockProperty = rtBlock?.GetProperty(property.Descriptor);
					// A new helper is created on every call, so the removal below only detaches
					// this same new instance. The handlers stay bound to the design-time property
					// it was built for.
					OldRenderBlockPropertyHelper oldRenderBlockPropertyHelper = new OldRenderBlockPropertyHelper(property);
					if (runtimeBlockProperty != null) {
						// Remove handlers - avoid multiple subscriptions (interchangable inputs)
						((IRuntimeBlockProperty)runtimeBlockProperty).PropertyValueChanged -= oldRenderBlockPropertyHelper.ValueChanged;
						((IRuntimeBlockProperty)runtimeBlockProperty).PropertyValueChanged += oldRenderBlockPropertyHelper.ValueChanged;

						((IRuntimeBlockProperty)runtimeBlockProperty).PropertyPrefixChanged -= oldRenderBlockPropertyHelper.PrefixChanged;
						((IRuntimeBlockProperty)runtimeBlockProperty).PropertyPrefixChanged += oldRenderBlockPropertyHelper.PrefixChanged;

						((IRuntimeBlockProperty)runtimeBlockProperty).PropertyPostfixChanged -= oldRenderBlockPropertyHelper.PostfixChanged;
						((IRuntimeBlockProperty)runtimeBlockProperty).PropertyPostfixChanged += oldRenderBlockPropertyHelper.PostfixChanged;
					}
					//  Update the current values
					rtBlock?.UpdateProperty(property);
				}
			}
		}

		/// <summary>
		/// Forwards a changed design time property to the runtime block.
		/// </summary>
		/// <param name="sender">The <see cref="IDesignTimeBlockProperty"/> that changed.</param>
		/// <param name="e">The event args.</param>
		private void DesignTimeBlockPropertyChanged(object sender, DesignTimeBlockPropertyEventArgs e) {
			if (disposed) throw new ObjectDisposedException("EngineRuntimeAdapter");

			IDesignTimeBlockProperty dtBlockProp = e.Property;

			RuntimeBlock rtBlock = runtimeModel.FindBlock(dtBlockProp.Owner.Id);

			rtBlock?.UpdateProperty(dtBlockProp);
		}
		/// <summary>
		/// Unsubscribes from events (memory leak prevention) of the runtime properties.
		/// </summary>
		private void PropertiesRemoved(IList<IDesignTimeBlockProperty> properties) {
			for (int index = 0; index < properties.Count; index++) {
				IDesignTimeBlockProperty property = properties[index];
				if (property.Descriptor.IsRuntimeProperty) {
					property.PropertyChanged -= DesignTimeBlockPropertyChanged;
				}
			}
		}

		/// <summary>
		/// Bridges INotifyInitialized. The runtime side hands in a callback, and InitializationStep
		/// fires it once synchronization is complete.
		/// </summary>
		private class OldRenderBlockInitializer : INotifyInitialized {
			private Action initializationComplete;

			/// <summary>
			/// Sets the notification callback.
			/// </summary>
			/// <param name="callback">The callback.</param>
			/// <exception cref="System.ArgumentNullException">callback</exception>
			public void SetNotificationCallback(Action callback) {
				// A null callback is rejected. A second call replaces the earlier callback.
				initializationComplete = callback ?? throw new ArgumentNullException(nameof(callback));
			}
			/// <summary>
			/// Initializations the step.
			/// </summary>
			public void InitializationStep() {
				initializationComplete?.Invoke();
				// The callback is cleared after it runs, so further steps do nothing and it can
				// fire at most once.
				initializationComplete = null;
			}
		}

		private bool disposed;

		private readonly IDesignTimeWorkflowModel designTimeModel;
		private readonly RuntimeWorkflowModel runtimeModel;
		/// <summary>
		/// IsActive
		/// </summary>
		public bool IsActive {
			get;
			private set;
		}
		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose() {
			Dispose(true);
		}
		/// <summary>
		/// Deactivates this instance and unsubscribes from the design time model.
		/// </summary>
		private void Dispose(bool disposing) {
			if (disposed) {
				return;
			}
			if (disposing) {
				Deactivate();
				// These are removed only when disposing is true. Dispose() always passes true.
				designTimeModel.BlocksChanged -= ProcessDesignTimeModel;
				designTimeModel.SilentUpdateEnded -= ProcessDesignTimeModel;
			}
			disposed = true;
		}
		/// <summary>
		/// Activates this instance.
		/// </summary>
		/// <exception cref="System.ObjectDisposedException">EngineRuntimeAdapter</exception>
		public void Activate() {
			if (disposed) throw new ObjectDisposedException("EngineRuntimeAdapter");
			// Activation creates runtime blocks only. Ports, properties and wires are set up by
			// the later block-list and silent-update handlers.
			if (!IsActive) {
				for (int index = 0; index < designTimeModel.Blocks.Count; index++) {
					OldRenderBlockInitializer blockInitializer = new OldRenderBlockInitializer();
					BlockAddedToDesignTimeModel(designTimeModel.Blocks[index], blockInitializer);
					// The step fires right after creation, because this path does no further
					// synchronization.
					blockInitializer.InitializationStep();
				}
				IsActive = true;
			}
		}
		/// <summary>
		/// Deactivates this instance.
		/// </summary>
		/// <exception cref="System.ObjectDisposedException">EngineRuntimeAdapter</exception>
		public void Deactivate() {
			if (disposed) throw new ObjectDisposedException("EngineRuntimeAdapter");
			if (IsActive) {
				// Unsubscribe from content changes.
				foreach (KeyValuePair<Guid, RuntimeBlock> kvp in new Dictionary<Guid, RuntimeBlock>(runtimeModel.Blocks)) {
					IDesignTimeBlock designTimeBlock = designTimeModel.FindBlockByBlockId(kvp.Key);
					// A runtime block whose design-time block is gone is still removed. Only the
					// unsubscribe step is skipped.
					if (designTimeBlock != null) {
						UnregisterPropertyChanged(designTimeBlock);
					}
					RuntimeBlockRemoved(kvp.Value);
				}
				IsActive = false;
			}
		}
		private readonly ILog logger = LogManager.GetLogger("Global", "EngineRuntimeAdapter");
		/// <summary>
		/// Keyed by runtime block id. An entry exists exactly as long as the runtime block created
		/// through this adapter.
		/// </summary>
		private readonly Dictionary<Guid, OldRenderBlockInformationHelper> blockInformationHelpers = new Dictionary<Guid, OldRenderBlockInformationHelper>();
		/// <summary>
		/// One helper per runtime data port, so a port never forwards its values twice.
		/// </summary>
		private readonly Dictionary<RuntimeDataPort, OldRenderRuntimeDataPortHelper> runTimeDataPorts = new Dictionary<RuntimeDataPort, OldRenderRuntimeDataPortHelper>();
		private void DesignTimePortModeChanged(object sender, ValueChangedEventArgs<PortMode> e) {
			if (disposed) throw new ObjectDisposedException("EngineRuntimeAdapter");

			IDesignTimeDataPort dtPort = (IDesignTimeDataPort)sender;

			RuntimeBlock runtimeBlock = runtimeModel.FindBlock(dtPort.Owner.Id);
			if (runtimeBlock != null && !runtimeBlock.SetPortAccessMode(dtPort.Identifier, e.NewValue)) {
				logger.DebugFormat("DesignTimePortModeChanged: Couldn't set the port mode for block {0} to {1}.", runtimeBlock.Id, dtPort.Identifier);
			}
		}
		/// <summary>
		/// Designs the time port updated to runtime type changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="ValueChangedEventArgs{IBlockDataType}"/> instance containing the event data.</param>
		private void DesignTimePortUpdatedToRuntimeTypeChanged(object sender, ValueChangedEventArgs<IBlockDataType> e) {
			// A type change may replace the runtime port object. The helper is therefore detached
			// before the update and attached again to the port found afterwards.
			if (disposed) throw new ObjectDisposedException("EngineRuntimeAdapter");

			IDesignTimeDataPort dtPort = (IDesignTimeDataPort)sender;

			RuntimeBlock rtBlock = runtimeModel.FindBlock(dtPort.Owner.Id);
			if (rtBlock != null) {

				RuntimePort rtPort = rtBlock.FindPort(dtPort.Identifier);

				if (rtPort != null) {
					RuntimeDataPortRemoved(new[] { rtPort });
				}
				// Update port datatype
				DynamicPortDescriptor dynamicPort = dtPort.PortDescriptor as DynamicPortDescriptor;
				if (dynamicPort != null) {
					if (!rtBlock.SwapPortInternal(dtPort.CurrentDataType, dynamicPort)) {
						logger.DebugFormat("DesignTimePortUpdatedToRuntimeTypeChanged: {0}.{1}==Error updating Datatype.", rtBlock.Id, dtPort.Identifier);
					}
				} else {
					if (!rtBlock.SwapPortInternal(dtPort.PortDescriptor, dtPort.Identifier)) {
						logger.DebugFormat("DesignTimePortUpdatedToRuntimeTypeChanged: {0}.{1}==Error updating Datatype.", rtBlock.Id, dtPort.Identifier);
					}
				}

				rtPort = rtBlock.FindPort(dtPort.Identifier);
				if (rtPort != null) {
					RuntimeDataPortAdded(new[] { rtPort });
				}
			}
		}

		/// <summary>
		/// Attaches each runtime data port to a helper that forwards its value, prefix and postfix
		/// to the matching design-time port. Ports of any other kind are skipped.
		/// </summary>
		private void RuntimeDataPortAdded(IList<RuntimePort> ports) {
			// Connect the runtime data ports to their design time ports
			for (int index = 0; index < ports.Count; index++) {
				RuntimeDataPort runtimeDataPort = ports[index] as RuntimeDataPort;
				if (runtimeDataPort != null) {
					OldRenderRuntimeDataPortHelper oldRenderRuntimeDataPortHelper = null;
					// A port that already has a helper keeps it. The handlers are removed here and
					// re-added below, leaving exactly one subscription.
					if (runTimeDataPorts.ContainsKey(runtimeDataPort)) {
						// Avoid multiple subscriptions
						oldRenderRuntimeDataPortHelper = runTimeDataPorts[runtimeDataPort];

						runtimeDataPort.ValueChanged -= oldRenderRuntimeDataPortHelper.ValueChanged;
						runtimeDataPort.PrefixChanged -= oldRenderRuntimeDataPortHelper.PrefixChanged;
						runtimeDataPort.PostfixChanged -= oldRenderRuntimeDataPortHelper.PostfixChanged;
					} else {
						// A helper is created only when the design-time counterpart is a data
						// port. Its constructor copies the current runtime value at once, so the
						// editor shows it before the first change.
						IDesignTimeDataPort dtPort = designTimeModel.FindBlockByBlockId(runtimeDataPort.Owner.Id).FindPortByIdentifier(runtimeDataPort.Identifier) as IDesignTimeDataPort;
						if (dtPort != null) {
							oldRenderRuntimeDataPortHelper = new OldRenderRuntimeDataPortHelper(dtPort, runtimeDataPort.CurrentValue);
						}
					}

					if (oldRenderRuntimeDataPortHelper != null) {
						runtimeDataPort.ValueChanged += oldRenderRuntimeDataPortHelper.ValueChanged;
						runtimeDataPort.PrefixChanged += oldRenderRuntimeDataPortHelper.PrefixChanged;
						runtimeDataPort.PostfixChanged += oldRenderRuntimeDataPortHelper.PostfixChanged;
						// The indexer overwrites any existing entry, so re-adding never throws.
						runTimeDataPorts[runtimeDataPort] = oldRenderRuntimeDataPortHelper;
					}
				}
			}
		}

		/// <summary>
		/// Ports without a helper are skipped, so removing the same port twice does nothing the
		/// second time.
		/// </summary>
		private void RuntimeDataPortRemoved(IList<RuntimePort> ports) {
			// Remove the connection of the runtime data ports to their design time ports
			for (int index = 0; index < ports.Count; index++) {
				RuntimeDataPort runtimeDataPort = ports[index] as RuntimeDataPort;
				if (runtimeDataPort != null && runTimeDataPorts.ContainsKey(runtimeDataPort)) {
					OldRenderRuntimeDataPortHelper oldRenderRuntimeDataPortHelper = runTimeDataPorts[runtimeDataPort];
					runtimeDataPort.ValueChanged -= oldRenderRuntimeDataPortHelper.ValueChanged;
					runtimeDataPort.PrefixChanged -= oldRenderRuntimeDataPortHelper.PrefixChanged;
					runtimeDataPort.PostfixChanged -= oldRenderRuntimeDataPortHelper.PostfixChanged;
					runTimeDataPorts.Remove(runtimeDataPort);

					// The helper is disposed only after its handlers are detached, because a
					// disposed helper throws on every event.
					oldRenderRuntimeDataPortHelper.Dispose();
				}
			}
		}

		/// <summary>
		/// Implement helper for runtime Port
		/// May be disposed when runtime port removed
		/// </summary>
		private class OldRenderRuntimeDataPortHelper : IDisposable {
			private readonly IDesignTimeDataPort dataPort;

			private bool disposed;

			public OldRenderRuntimeDataPortHelper(IDesignTimeDataPort dataPort, object runtimeValue) {
				if (dataPort == null) throw new ArgumentNullException(nameof(dataPort));
				this.disposed = false;
				this.dataPort = dataPort;
				// The design-time port receives the runtime value at construction, not only on the
				// first change.
				this.dataPort.CurrentRuntimeValue = runtimeValue;
			}
			public void Dispose() {
				disposed = true;
			}
			public void ValueChanged(object sender, ValueChangedEventArgs<object> e) {
				if (disposed) throw new ObjectDisposedException("OldRenderRuntimeDataPortHelper");
				dataPort.CurrentRuntimeValue = e.NewValue;
			}
			public void PrefixChanged(object sender, ValueEventArgs<string> e) {
				if (disposed) throw new ObjectDisposedException("OldRenderRuntimeDataPortHelper");
				dataPort.Prefix = e.Value;
			}
			public void PostfixChanged(object sender, ValueEventArgs<string> e) {
				if (disposed) throw new ObjectDisposedException("OldRenderRuntimeDataPortHelper");
				dataPort.Postfix = e.Value;
			}
		}

		/// <summary>
		/// Implement helper for block information
		/// May be disposed when runtime block removed
		/// </summary>
		private class OldRenderBlockInformationHelper : IDisposable {
			private readonly IDesignTimeBlock designTimeBlock;
			private bool disposed;

			public OldRenderBlockInformationHelper(IDesignTimeBlock designTimeBlock) {
				if (designTimeBlock == null) throw new ArgumentNullException(nameof(designTimeBlock));
				this.disposed = false;
				this.designTimeBlock = designTimeBlock;
			}
			public void Dispose() {
				disposed = true;
			}

			public void CalculationFailedChanged(object sender, ValueEventArgs<bool> e) {
				if (disposed) throw new ObjectDisposedException("OldRenderBlockInformationHelper");
				designTimeBlock.CalculationFailed = e.Value;
			}
			public void TargetChanged(object sender, ValueEventArgs<string> e) {
				if (disposed) throw new ObjectDisposedException("OldRenderBlockInformationHelper");
				designTimeBlock.TargetDisplayName = e.Value;
			}

			/// <summary>
			/// Only time-trigger and time-condition design-time blocks refresh their information at
			/// the end of an execution. Other block types ignore the event.
			/// </summary>
			public void ExecutionEndChanged(object sender, EventArgs e) {
				if (disposed) throw new ObjectDisposedException("OldRenderBlockInformationHelper");
				(designTimeBlock as TimeTriggerDesignTimeBlock)?.UpdateBlockInformation();
				(designTimeBlock as TimeConditionDesignTimeBlock)?.UpdateBlockInformation();
			}
		}
		/// <summary>
		/// Implement helper for properties
		/// May be disposed when property removed
		/// </summary>
		private class OldRenderBlockPropertyHelper : IDisposable {
			private readonly IDesignTimeBlockProperty designTimeBlockProperty;
			private bool disposed;

			public OldRenderBlockPropertyHelper(IDesignTimeBlockProperty designTimeBlockProperty) {
				if (designTimeBlockProperty == null) throw new ArgumentNullException(nameof(designTimeBlockProperty));
				this.disposed = false;
				this.designTimeBlockProperty = designTimeBlockProperty;
			}
			public void Dispose() {
				disposed = true;
			}
			public void ValueChanged(object sender, ValueEventArgs<object> e) {
				if (disposed) throw new ObjectDisposedException("OldRenderBlockPropertyHelper");
				//Update runtime changes from runtime to design time.
				if (designTimeBlockProperty.Descriptor.HasAttribute(BlockPropertyRuntimeToDesignTimeUpdateAttribute.AttributeID)) {
					designTimeBlockProperty.Value = e.Value;
				}
			}
			public void PrefixChanged(object sender, ValueEventArgs<string> e) {
				if (disposed) throw new ObjectDisposedException("OldRenderBlockPropertyHelper");
				designTimeBlockProperty.Prefix = e.Value;
			}
			public void PostfixChanged(object sender, ValueEventArgs<string> e) {
				if (disposed) throw new ObjectDisposedException("OldRenderBlockPropertyHelper");
				designTimeBlockProperty.Postfix = e.Value;
			}
		}
	}
}
