/*
 * Mirrors the input and output blocks placed on a template's own tab (blocks whose ShowTab equals
 * this block's Id) as proxy ports, interchangeable inputs and properties on the template block
 * itself. When a block is loaded, OnPreBlockLoading builds proxies from the persisted data.
 * OnParentModelLoaded then links each proxy to its child block, and handlers on the owner's
 * BlocksChanged event and on each child's name, port type, port modes, input type and data type
 * keep the proxies in step. Three dictionaries keyed by the child block's Guid hold the proxy
 * records, and a proxy identifier starts with that Guid, so the child can be found again by
 * splitting on ':'. Input names and output names are kept unique in two separate name sets, and
 * each rebuild releases a name and reserves it again. Destroying the block removes the proxies
 * first and then the child blocks.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Data;
using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Properties;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Persistence;

// ReSharper disable DuplicatedAlmostIdenticalCodeblocks


namespace SympholightCore.Workflow.Blocks.Misc.View
{
	#region TemplateBlockProxy

	/// <summary>
	/// Template block whose ports, inputs and properties are generated from, and kept in step with,
	/// the child blocks on its tab.
	/// </summary>
	internal sealed class TemplateBlockProxy : DesignTimeBlock
	{
		private Guid _templateId;
		private int _version;
		/// <summary>
		/// Proxy port records keyed by the child block Id, for output blocks and for input blocks
		/// whose input type is Port.
		/// </summary>
		private readonly Dictionary<Guid, ProxyPortProxy> _portProxyById = new Dictionary<Guid, ProxyPortProxy>();
		/// <summary>
		/// Interchangeable-input records keyed by child block Id, for input blocks whose input type
		/// is Input.
		/// </summary>
		private readonly Dictionary<Guid, ProxyInterchangeableInputProxy> _inputProxyById = new Dictionary<Guid, ProxyInterchangeableInputProxy>();
		/// <summary>
		/// Property records keyed by child block Id, for input blocks whose input type is Property,
		/// and for properties restored by InitProperties.
		/// </summary>
		private readonly Dictionary<Guid, ProxyPropertyProxy> _propertyProxyById = new Dictionary<Guid, ProxyPropertyProxy>();
		/// <summary>
		/// Maps an instance-based child block to its ShowDisplayNamePair property that was added to
		/// this block, so the property's label can follow the block's renames.
		/// </summary>
		private readonly Dictionary<IDesignTimeBlock, IDesignTimeBlockProperty> _displayNameToBlockProxy = new Dictionary<IDesignTimeBlock, IDesignTimeBlockProperty>();
		/// <summary>
		/// Names held by input blocks on this tab; OnBlockDisplayNameChanging uses it to reject
		/// duplicates.
		/// </summary>
		private readonly UniqueNameComponent _uniqueDisplayNames = new UniqueNameComponent(string.Empty, null, false, true);
		/// <summary>
		/// Names held by output blocks on this tab; kept apart from input names, so an input and an
		/// output may share a name.
		/// </summary>
		private readonly UniqueNameComponent _templateUniqueDisplayNames = new UniqueNameComponent(string.Empty, null, false, true);



		/// <summary>
		/// Creates the template block and starts listening to the owner's block list, so blocks
		/// added to the tab later get proxies through AddBlockProxy.
		/// </summary>
		public TemplateBlockProxy(IDesignTimeWorkflowModel owner,
			double x, double y,
			Guid showTab,
			Guid templateId,
			WorkflowScheduleModes scheduleMode,
			Guid id)
			: base(owner, TemplateBlock.Type, x, y, showTab,
				templateId, scheduleMode, id, 80.0)
		{
			// Detached again in OnDestroy.
			owner.BlocksChanged +=
				OnBlocksChanged;

			TemplateId = templateId;
			Version = 1;
		}



		#region Properties

		/// <summary>
		/// Gets or sets the hierarchical block identifier.
		/// </summary>
		public Guid TemplateId
		{
			get { return _templateId; }
			set { _templateId = value; }
		}

		/// <summary>
		/// Gets or sets the template version.
		/// </summary>
		public int Version
		{
			get { return _version; }
			set { _version = value; }
		}

		#endregion



		#region Event Handlers

		/// <summary>
		/// Copies the value of each child input block's IsActive property into the matching proxy
		/// property on this block. It does nothing while the model is loading, because the child
		/// blocks may not all exist yet.
		/// </summary>
		public void SynchronizeProperties()
		{
			if (Owner.IsModelLoading)
			{
				return;
			}


			// Synchronize properties.
			for (var i = 0; i < Properties.Count; ++i)
			{
				// For an identifier such as "<guid>:<port>" this yields the Guid; an identifier
				// that does not split into exactly two parts yields Guid.Empty.
				var existingId = GetBlockGuidFromIdentifier(Properties[i].Identifier);
				var otherBlock = Owner.FindBlockByBlockId(existingId);
				// A missing block or a block without an IsActive property both give null here and
				// skip the property.
				var otherProperty = otherBlock?.FindPropertyByIdentifier(InputBlockProxy.IsActivePropertyIdentifier);
				if (otherProperty == null)
				{
					// Block has been removed.
					continue;
				}
				// Only properties with a record in _propertyProxyById are synchronized; any other
				// property on this block is left as it is.
				if (!_propertyProxyById.TryGetValue(existingId, out var associatedProxy))
				{
					continue;
				}

				// Points the record at the property instance now in Properties, so later handlers
				// write to the instance that is actually shown.
				associatedProxy.ProxyProperty = Properties[i];
				associatedProxy.ProxyProperty.Value = otherProperty.Value;
			}
		}





		/// <summary>
		/// Runs once the whole workflow has loaded. It walks the blocks on this template's tab and
		/// attaches the real child properties and ports to the records that OnPreBlockLoading
		/// created. It also registers the current names and subscribes the change handlers. The
		/// dictionary indexers below throw KeyNotFoundException when a child has no record from
		/// loading.
		/// </summary>
		public override void OnParentModelLoaded()
		{
			for (var i = 0; i < Owner.Blocks.Count; ++i)
			{
				var otherBlock = Owner.Blocks[i];
				if (otherBlock.ShowTab != Id)
				{
					continue;
				}


				// These stay null for block types other than input and output, which turns off the
				// subscription block at the end of the loop.
				DesignTimeBlockProperty<string> displayNameProperty = null;
				DesignTimeBlockProperty<PossiblePortModes> portModesProperty = null;
				IDesignTimeDataPort otherBlockPort = null;
				// Set when the persisted port modes differ from the child's current modes; the
				// proxy is then rebuilt through ChangeBlocks.
				var updatePortFlags = false;


				// Associate port/input.
				if (otherBlock is InputBlockProxy)
				{
					displayNameProperty = (DesignTimeBlockProperty<string>)otherBlock.GetProperty<string, string>(InputBlock.DisplayNameDescriptor);
					var type = otherBlock.GetPropertyValue<PortType, PortType>(InputBlock.PortTypeDescriptor);


					if (type == PortType.Data)
					{
						// The input-type handler is attached only for data inputs, because event
						// inputs have no input-type choice here.
						var modeProperty = (DesignTimeBlockProperty<InputType>)otherBlock.GetProperty<InputType, InputType>(InputBlock.InputTypeDescriptor);
						modeProperty.PropertyChanged +=
							OnProxyInputTypeChanged;
						otherBlockPort = otherBlock.GetPort(InputBlock.DataPortDescriptor) as DesignTimeDataPort;
						var inputType = modeProperty.Value;
						switch (inputType)
						{
							case InputType.Port:
							{
								portModesProperty = (DesignTimeBlockProperty<PossiblePortModes>)otherBlock.GetProperty<PossiblePortModes, PossiblePortModes>(InputBlock.PortModesDescriptor);
								var proxyData = _portProxyById[otherBlock.Id];
								proxyData.PortModesProperty = portModesProperty;
								proxyData.PortDataPort = otherBlockPort;
								proxyData.ProxyPort.DisplayName = displayNameProperty.Value;
								// InitProxyPorts always creates data proxies with
								// AllowedPortModes.Both, so a child set to
								// PossiblePortModes.Active gives Active != Both and sets
								// updatePortFlags.
								var allowedModeMatch = ConvertAllowedPortModes(portModesProperty.Value);
								updatePortFlags = ((DataPortDescriptor)proxyData.ProxyPort.PortDescriptor).PortModes != allowedModeMatch;

								break;
							}
							case InputType.Input:
							{
								portModesProperty = (DesignTimeBlockProperty<PossiblePortModes>)otherBlock.GetProperty<PossiblePortModes, PossiblePortModes>(InputBlock.PortModesDescriptor);
								var proxyData = _inputProxyById[otherBlock.Id];
								proxyData.PortModesProperty = portModesProperty;
								proxyData.InputDataPort = otherBlockPort;
								proxyData.ProxyInput.CurrentContent.DisplayName = displayNameProperty.Value;


								// Port modes are compared only while the input currently shows its
								// port; property content has no port modes.
								if (proxyData.ProxyInput.CurrentContentType == InterchangeableInputType.Port)
								{
									var allowedModeMatch = ConvertAllowedPortModes(portModesProperty.Value);
									var realDataPort = (IDesignTimeDataPort)proxyData.ProxyInput.CurrentContent;
									updatePortFlags = realDataPort.PortDescriptor.PortModes != allowedModeMatch;
								}

								break;
							}
							case InputType.Property:
							{
								// Property inputs carry no port modes, so portModesProperty stays
								// null and OnPortModesChanged is not attached.
								var proxyData = _propertyProxyById[otherBlock.Id];
								proxyData.PropertyDataPort = otherBlockPort;
								proxyData.ProxyProperty.DisplayName = displayNameProperty.Value;
								break;
							}
							default:
							{
								// Any InputType value other than the three handled above is
								// rejected.
								throw new ArgumentOutOfRangeException();
							}
						}
					}
					else
					{
						// Event inputs keep a record with the child's event port and no modes
						// property.
						var proxyData = _portProxyById[otherBlock.Id];
						proxyData.ProxyPort.DisplayName = displayNameProperty.Value;
						proxyData.PortDataPort = otherBlock.GetPort(InputBlock.EventPortDescriptor);
					}

					// The name is loaded from a saved model, so it is registered without a
					// uniqueness check; input names go into _uniqueDisplayNames.
					_uniqueDisplayNames.RegisterNameWithoutCheck(displayNameProperty.Value);
					// The changing handler can veto a rename by throwing before the new name is
					// applied.
					displayNameProperty.PropertyChanging +=
						OnBlockDisplayNameChanging;
				}
				else if (otherBlock is OutputBlockProxy)
				{
					// An output block must already have a port record from loading, whether its
					// port is data or event.
					var proxyData = _portProxyById[otherBlock.Id];

					displayNameProperty = (DesignTimeBlockProperty<string>)otherBlock.GetProperty<string, string>(OutputBlock.DisplayNameDescriptor);
					// Output names are kept in the separate set _templateUniqueDisplayNames.
					_templateUniqueDisplayNames.RegisterNameWithoutCheck(displayNameProperty.Value);
					displayNameProperty.PropertyChanging +=
						OnPortProxyDisplayNameChanging;
					proxyData.ProxyPort.DisplayName = displayNameProperty.Value;


					var type = otherBlock.GetPropertyValue<PortType, PortType>(OutputBlock.PortTypeDescriptor);
					if (type == PortType.Data)
					{
						portModesProperty = (DesignTimeBlockProperty<PossiblePortModes>)otherBlock.GetProperty<PossiblePortModes, PossiblePortModes>(OutputBlock.PortModesDescriptor);
						otherBlockPort = (IDesignTimeDataPort)otherBlock.GetPort(OutputBlock.DataPortDescriptor);
						proxyData.PortModesProperty = portModesProperty;
						proxyData.PortDataPort = otherBlockPort;
					}
					else
					{
						proxyData.PortDataPort = otherBlock.GetPort(OutputBlock.EventPortDescriptor);
					}
				}
				else if (Owner.BlockDictionary[otherBlock.Type].CreatesInstanceBasedBlocks)
				{
					AddTemplateDisplayNameProperty(otherBlock);
				}


				// Only input and output blocks reach this point with a display-name property, so
				// the subscriptions below apply to them alone.
				if (displayNameProperty != null)
				{
					displayNameProperty.PropertyChanged +=
						OnProxyDisplayNameChanged;

					if (_portProxyById.ContainsKey(otherBlock.Id))
					{
						// The port type descriptor depends on the child kind: it is OutputBlock's
						// by default and InputBlock's for input blocks.
						EnumBlockPropertyDescriptor<PortType> typeDescriptor = OutputBlock.PortTypeDescriptor;
						if (otherBlock is InputBlockProxy)
						{
							typeDescriptor = InputBlock.PortTypeDescriptor;
						}
						var portTypeProperty = (DesignTimeBlockProperty<PortType>)otherBlock.GetProperty<PortType, PortType>(typeDescriptor);
						portTypeProperty.PropertyChanged +=
							OnPortTypeChanged;
					}

					if (portModesProperty != null)
					{
						portModesProperty.PropertyChanged +=
							OnPortModesChanged;
					}

					// Data type changes on the child's data port are forwarded to the proxy by
					// OnOtherBlockDataTypeChanged; event ports leave otherBlockPort null.
					if (otherBlockPort != null)
					{
						otherBlockPort.DataTypeChanged +=
							OnOtherBlockDataTypeChanged;
					}

					if (updatePortFlags)
					{
						// Rebuilds the proxy with the child's current modes while keeping its
						// connections.
						ChangeBlocks(otherBlock);
					}
				}
			} //block iteration.
		}



		/// <summary>
		/// Proxies are removed while the child blocks still exist, before OnDestroy removes those
		/// blocks.
		/// </summary>
		protected override void OnPreDestroy()
		{
			base.OnPreDestroy();

			RemoveAllProxies();
		}

		/// <summary>
		/// Tears the template down: it stops handling block list changes, then removes every block
		/// on this template's tab from the owner.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();


			// Detached before the removals below, so any BlocksChanged raised by them no longer
			// reaches this block's proxy handlers.
			Owner.BlocksChanged -=
				OnBlocksChanged;
			// Iterating from the end keeps the indexes not yet visited valid when each removal
			// shrinks Owner.Blocks.
			for (var i = Owner.Blocks.Count - 1; i >= 0; --i)
			{
				var proxyOwner = Owner.Blocks[i];
				if (proxyOwner.ShowTab == Id)
				{
					Owner.RemoveDesignTimeBlock(proxyOwner);
				}
			}
		}



		/// <summary>
		/// Takes the template id from the persisted block and checks that the identifiers of all
		/// persisted properties, ports and interchangeable-input parts are unique together. For
		/// example, a port and a property both named "X" make the second HashSet.Add return false,
		/// and loading fails with the template's display name in the message. Proxies are then
		/// built only under the count condition below.
		/// </summary>
		protected override void OnPreBlockLoading(IPersistentWorkflowBlock source)
		{
			base.OnPreBlockLoading(source);


			TemplateId = source.TemplateId;

			var templateIdentifiers = new HashSet<string>();
			foreach (IPersistentWorkflowProperty property in source.Properties)
			{
				if (!templateIdentifiers.Add(property.Identifier))
				{
					throw new InvalidOperationException(string.Format(Resources.InvalidOperationExceptionDuplicateTemplateIdentifiers, source.DisplayName));
				}
			}
			foreach (IPersistentWorkflowPort port in source.Ports)
			{
				if (!templateIdentifiers.Add(port.Identifier))
				{
					throw new InvalidOperationException(string.Format(Resources.InvalidOperationExceptionDuplicateTemplateIdentifiers, source.DisplayName));
				}
			}
			foreach (IPersistentWorkflowInterchangeableInput input in source.InterchangeableInputs)
			{
				// An interchangeable input can carry a port, a property or both, and each present
				// part takes part in the uniqueness check.
				if (input.Port != null && !templateIdentifiers.Add(input.Port.Identifier))
				{
					throw new InvalidOperationException(string.Format(Resources.InvalidOperationExceptionDuplicateTemplateIdentifiers, source.DisplayName));
				}
				if (input.Property != null && !templateIdentifiers.Add(input.Property.Identifier))
				{
					throw new InvalidOperationException(string.Format(Resources.InvalidOperationExceptionDuplicateTemplateIdentifiers, source.DisplayName));
				}
			}


			// Frozen templates are loaded twice, so check this to prevent duplicated property names in the pairs.
			if (Ports.Count == 0 &&
				InterchangeableInputs.Count == 0 &&
				Properties.Count == 1)
			{
				// On a second pass the counts are no longer 0, 0 and 1, so these calls and their
				// Dictionary.Add calls, which throw on duplicate keys, are not run again.
				InitProperties(source.Properties);
				InitProxyPorts(source.Ports);
				InitInterchangeableInputs(source.InterchangeableInputs);
			}
		}





		/// <summary>
		/// Restores one interchangeable input per persisted input and records each under the Guid
		/// that starts its identifier. Each descriptor pairs an In data port that allows both modes
		/// with a bool property of the same identifier and name, and the Port content is shown
		/// first.
		/// </summary>
		private void InitInterchangeableInputs(IList<IPersistentWorkflowInterchangeableInput> interchangeableInputs)
		{
			var designTimeInputDescriptor = new List<InterchangeableInputDescriptor>();
			for (var i = 0; i < interchangeableInputs.Count; ++i)
			{
				var designTimeInput = interchangeableInputs[i];

				string identifier;
				string displayName;

				// The port's identifier is used when a port is present; otherwise the property's
				// identifier is read.
				if (designTimeInput.Port != null)
				{
					identifier = designTimeInput.Port.Identifier;
					// A missing name falls back to the input block's default data port name.
					displayName = designTimeInput.Port.DisplayName ?? InputBlock.DataPortDescriptor.DisplayName;
				}
				else
				{
					identifier = designTimeInput.Property.Identifier;
					displayName = designTimeInput.Property.DisplayName ?? InputBlock.DataPortDescriptor.DisplayName;
				}

				// Port and property share one identifier, so either content resolves to the same
				// child block Guid.
				var portDescriptor = new InterchangeableInputDescriptor(new DynamicPortDescriptor(identifier, displayName, PortDirection.In, AllowedPortModes.Both, null, MonikerHelper.Default), new BoolBlockPropertyDescriptor(identifier, displayName, false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, ShowManagement.Interface.Resources.ShowControlPropertyCategory, null, MonikerHelper.Default), InterchangeableInputType.Port);
				designTimeInputDescriptor.Add(portDescriptor);
			}
			var designTimeInputs = CreateDesignTimeInterchangableInputs(designTimeInputDescriptor);
			AddInterchangeableInputs(designTimeInputs);



			for (var i = 0; i < designTimeInputs.Count; ++i)
			{
				var interchangableInput = designTimeInputs[i];
				var proxyPortProp = new ProxyInterchangeableInputProxy{ ProxyInput = interchangableInput };
				// "<guid>:<port>" gives "<guid>"; new Guid throws FormatException if that prefix
				// is not a Guid.
				var stringIdentifier = interchangableInput.Identifier.Split(new[] { ':' })[0];
				_inputProxyById.Add(new Guid(stringIdentifier), proxyPortProp);
			}
		}

		/// <summary>
		/// Rebuilds the proxy ports from persisted ports. Data ports become dynamic ports with
		/// their saved direction and both modes allowed, and a missing name falls back to the input
		/// or output default for that direction. Event ports become EventIn or EventOut descriptors
		/// by their saved direction.
		/// </summary>
		private void InitProxyPorts(List<IPersistentWorkflowPort> ports)
		{
			var designTimePortDescriptors = new List<IPortDescriptor>();
			for (var i = 0; i < ports.Count; ++i)
			{
				var designTimePort = ports[i];
				IPortDescriptor proxyPortDescriptor;
				if (designTimePort.Type == BlockPortSyncType.Data)
				{
					var displayName = designTimePort.DisplayName;
					if (displayName == null)
					{
						if (designTimePort.Direction == PortDirection.In)
						{
							displayName = InputBlock.DataPortDescriptor.DisplayName;
						}
						else
						{
							displayName = OutputBlock.DataPortDescriptor.DisplayName;
						}
					}
					proxyPortDescriptor =
						new DynamicPortDescriptor(designTimePort.Identifier,
							displayName,
							designTimePort.Direction,
							AllowedPortModes.Both, null, MonikerHelper.Default);
					designTimePortDescriptors.Add(proxyPortDescriptor);
				}
				else
				{
					if (designTimePort.Direction == PortDirection.In)
					{
						var displayName = designTimePort.DisplayName ?? InputBlock.EventPortDescriptor.DisplayName;
						proxyPortDescriptor =
							new EventInPortDescriptor(designTimePort.Identifier,
								displayName, null);
					}
					else
					{
						var displayName = designTimePort.DisplayName ?? OutputBlock.EventPortDescriptor.DisplayName;
						proxyPortDescriptor =
							new EventOutPortDescriptor(designTimePort.Identifier,
								displayName, null);
					}
					designTimePortDescriptors.Add(proxyPortDescriptor);
				}
			}


			// Creating and adding are separate steps, and the records below use the created port
			// objects.
			var designTimePorts = CreateDesignTimePorts(designTimePortDescriptors);

			// An InvalidOperationException from AddPorts is caught here, and the loop below still
			// creates a record for every created port.
			try
			{
				AddPorts(designTimePorts);
			}
			catch (InvalidOperationException)
			{
			}


			for (var i = 0; i < designTimePorts.Count; ++i)
			{
				var proxyPort = designTimePorts[i];
				var proxyPortProp = new ProxyPortProxy{ ProxyPort = proxyPort };
				var stringIdentifier = proxyPort.Identifier.Split(new[] { ':' })[0];
				// Keyed by the child block Guid at the front of the identifier, which is the same
				// key OnParentModelLoaded uses to look the record up.
				_portProxyById.Add(new Guid(stringIdentifier), proxyPortProp);
			}
		}

		/// <summary>
		/// Restores the proxy properties. Only persisted properties whose identifier ends with the
		/// input block's data port identifier are kept; each becomes a bool property labelled
		/// "&lt;name&gt; (&lt;active word&gt;)" with a default of false.
		/// </summary>
		private void InitProperties(IList<IPersistentWorkflowProperty> properties)
		{
			var designTimePropDescriptors = new List<BlockPropertyDescriptor>();
			for (var i = 0; i < properties.Count; ++i)
			{
				var designTimeProp = properties[i];


				// Ordinal comparison, so the suffix must match exactly, including case.
				if (!designTimeProp.Identifier.EndsWith(InputBlock.DataPortDescriptor.Identifier, StringComparison.Ordinal))
				{
					continue;
				}



				var displayName = designTimeProp.DisplayName ?? InputBlock.DataPortDescriptor.DisplayName;
				BlockPropertyDescriptor proxyPropDescriptor =
					new BoolBlockPropertyDescriptor(designTimeProp.Identifier,
							displayName + @" (" + Resources.ActiveBlockPropertyName + @")",
							false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, ShowManagement.Interface.Resources.ShowControlPropertyCategory, null, MonikerHelper.Default);
				designTimePropDescriptors.Add(proxyPropDescriptor);
			} //property

			var designTimeProps = CreateDesignTimeProperties(designTimePropDescriptors);
			// Added as one batch, then each property is recorded under its child block Guid.
			AddProperties(designTimeProps);

			for (var i = 0; i < designTimeProps.Count; ++i)
			{
				var designTimeProp = designTimeProps[i];
				var proxyPortProp = new ProxyPropertyProxy{ ProxyProperty = designTimeProp };
				var stringIdentifier = designTimeProp.Identifier.Split(new[] { ':' })[0];
				_propertyProxyById.Add(new Guid(stringIdentifier), proxyPortProp);
			}
		}





		/// <summary>
		/// Creates the proxies for a block that has been added to this template.
		/// </summary>
		private void AddBlockProxy(IDesignTimeBlock block)
		{
			// Ignores the template block itself and blocks that belong to another tab.
			if (this == block || block.ShowTab != Id)
			{
				return;
			}

			if (block.Type == InputBlock.Type)
			{
				// The name is first made unique among input names. The changing handler is
				// attached only after this rename, so this rename does not go through its
				// duplicate check.
				block.DisplayName = _uniqueDisplayNames.SuggestName(block.DisplayName, false);
				var displayNameProperty = block.GetProperty<string, string>(InputBlock.DisplayNameDescriptor);
				displayNameProperty.PropertyChanging +=
					OnBlockDisplayNameChanging;
				CreateProxyPortsAndInputs(block,
					PortDirection.In, InputBlock.DataPortDescriptor, InputBlock.EventPortDescriptor,
					InputBlock.DisplayNameDescriptor, InputBlock.PortTypeDescriptor, InputBlock.PortModesDescriptor);
				return;
			}

			if (block.Type == OutputBlock.Type)
			{
				// Output names are made unique against the output name set only.
				block.DisplayName = _templateUniqueDisplayNames.SuggestName(block.DisplayName, false);
				var displayNameProperty = block.GetProperty<string, string>(OutputBlock.DisplayNameDescriptor);
				displayNameProperty.PropertyChanging +=
					OnPortProxyDisplayNameChanging;
				CreateProxyPortsAndInputs(block,
					PortDirection.Out, OutputBlock.DataPortDescriptor, OutputBlock.EventPortDescriptor,
					OutputBlock.DisplayNameDescriptor, OutputBlock.PortTypeDescriptor, OutputBlock.PortModesDescriptor);
				return;
			}

			// Any other block type gets a pair property only if its block type creates
			// instance-based blocks.
			if (Owner.BlockDictionary[block.Type].CreatesInstanceBasedBlocks)
			{
				AddTemplateDisplayNameProperty(block);
			}
		}



		/// <summary>
		/// Updates the template block's displayable property for the specified block.
		/// </summary>
		/// <param name="block">
		/// The block for which to update or create a displayable property.
		/// </param>
		private void AddTemplateDisplayNameProperty(IDesignTimeBlock block)
		{
			// The child's own property instance is added to this block, so both blocks share one
			// property object; blocks without the pair property are skipped.
			IDesignTimeBlockProperty newProxyProp = block.GetProperty<StringDescriptionPair, StringDescriptionPair>(InstancePairBlockPropertyDescriptors.ShowDisplayNamePair);
			if (newProxyProp == null)
			{
				return;
			}
			AddProperties(new List<IDesignTimeBlockProperty>{ newProxyProp });
			newProxyProp.PropertyChanging +=
				OnInstancePairPropertyChanging;
			// Labels the property "<block name> <setting mode word in lower case>";
			// OnBlockDisplayNameChanged rebuilds the same text after a rename.
			newProxyProp.DisplayName = $@"{block.DisplayName} {Resources.SettingModePropertyName.ToLower()}";
			block.DisplayNameChanged +=
				OnBlockDisplayNameChanged;
			// Dictionary.Add throws ArgumentException if the block is already mapped.
			_displayNameToBlockProxy.Add(block, newProxyProp);
		}

		/// <summary>
		/// Reverses AddTemplateDisplayNameProperty: it takes the shared property off this block and
		/// detaches both handlers.
		/// </summary>
		private void RemoveTemplateDisplayNameProperty(IDesignTimeBlock block)
		{
			IDesignTimeBlockProperty proxyProp = block.GetProperty<StringDescriptionPair, StringDescriptionPair>(InstancePairBlockPropertyDescriptors.ShowDisplayNamePair);
			if (proxyProp == null)
			{
				return;
			}
			RemoveProperties(new List<IDesignTimeBlockProperty>{ proxyProp });
			proxyProp.PropertyChanging -=
				OnInstancePairPropertyChanging;
			block.DisplayNameChanged -=
				OnBlockDisplayNameChanged;
			_displayNameToBlockProxy.Remove(block);
		}




		/// <summary>
		/// Rebuilds the proxy for a child block and reconnects it. First it records the proxy's
		/// connections as pairs of (other end, signal flag). It then removes the proxy, creates it
		/// again from the child's current settings, finds the new port by its old identifier and
		/// connects each recorded pair again. For example, a proxy with two connections gives two
		/// tuples, and both are connected to the rebuilt port.
		/// </summary>
		private void ChangeBlocks(IDesignTimeBlock otherBlock)
		{
			ProxyPortProxy proxyData;
			ProxyInterchangeableInputProxy proxyInput = null;


			// With ||, a port record stops the search, so proxyInput stays null and the input
			// dictionary is not queried.
			if (_portProxyById.TryGetValue(otherBlock.Id, out proxyData) ||
				_inputProxyById.TryGetValue(otherBlock.Id, out proxyInput))
			{
				var currentConnections = new List<Tuple<IDesignTimePort, Guid>>();

				if (otherBlock is InputBlockProxy)
				{
					string prevIdentifier = null;
					// Restore existing connections.
					if (proxyData != null)
					{
						prevIdentifier = proxyData.ProxyPort.Identifier;
						for (var i = 0; i < proxyData.ProxyPort.Connections.Count; ++i)
						{
							var connection = proxyData.ProxyPort.Connections[i];
							// For an input proxy the proxy is the receiving end, so the other end
							// of each connection is its OutPort.
							currentConnections.Add(new Tuple<IDesignTimePort, Guid>(connection.OutPort,
								connection.SignalFlagId));
						}
					}
					else if (proxyInput != null && proxyInput.ProxyInput.CurrentContentType == InterchangeableInputType.Port)
					{
						var realDataPort = (IDesignTimePort)proxyInput.ProxyInput.CurrentContent;
						prevIdentifier = realDataPort.Identifier;
						for (var i = 0; i < realDataPort.Connections.Count; ++i)
						{
							var connection = realDataPort.Connections[i];
							currentConnections.Add(new Tuple<IDesignTimePort, Guid>(connection.OutPort,
								connection.SignalFlagId));
						}
					}


					// Remove
					RemoveProxyPortsAndInputs(otherBlock,
											InputBlock.DisplayNameDescriptor,
											InputBlock.PortTypeDescriptor);


					// Add
					CreateProxyPortsAndInputs(otherBlock,
						PortDirection.In, InputBlock.DataPortDescriptor, InputBlock.EventPortDescriptor,
						InputBlock.DisplayNameDescriptor, InputBlock.PortTypeDescriptor, InputBlock.PortModesDescriptor);


					// Restore hooked up connections.
					if (proxyData != null && !string.IsNullOrEmpty(prevIdentifier))
					{
						// The identifier is rebuilt from the child block Id and the child port
						// identifier, so the new port has the same identifier and GetPort finds
						// it.
						proxyData.ProxyPort = this.GetPort(prevIdentifier);

						for (var i = 0; i < currentConnections.Count; ++i)
						{
							proxyData.ProxyPort.Connect(currentConnections[i].Item1, currentConnections[i].Item2);
						}
					}
					else if (proxyInput != null && proxyInput.ProxyInput.CurrentContentType == InterchangeableInputType.Port)
					{
						// The input is looked up again by the identifier of its former port
						// content.
						proxyInput.ProxyInput = this.GetInput(prevIdentifier);

						var realDataInput = (IDesignTimePort)proxyInput.ProxyInput.CurrentContent;
						for (var i = 0; i < currentConnections.Count; ++i)
						{
							realDataInput.Connect(currentConnections[i].Item1, currentConnections[i].Item2);
						}
					}
				}
				else
				{
					string prevIdentifier = null;

					// Restore existing connections.
					if (proxyData != null)
					{
						prevIdentifier = proxyData.ProxyPort.Identifier;
						for (var i = 0; i < proxyData.ProxyPort.Connections.Count; ++i)
						{
							var connection = proxyData.ProxyPort.Connections[i];
							// For an output proxy the other end of each connection is its InPort.
							currentConnections.Add(new Tuple<IDesignTimePort, Guid>(connection.InPort,
								connection.SignalFlagId));
						}
					}


					// Remove
					RemoveProxyPortsAndInputs(otherBlock,
										OutputBlock.DisplayNameDescriptor,
										OutputBlock.PortTypeDescriptor);


					// Add
					CreateProxyPortsAndInputs(otherBlock,
						PortDirection.Out, OutputBlock.DataPortDescriptor, OutputBlock.EventPortDescriptor,
						OutputBlock.DisplayNameDescriptor, OutputBlock.PortTypeDescriptor, OutputBlock.PortModesDescriptor);


					// Restore hooked up connections.
					if (proxyData != null && !string.IsNullOrEmpty(prevIdentifier))
					{
						proxyData.ProxyPort = this.GetPort(prevIdentifier);
						foreach (var connection in currentConnections)
						{
							proxyData.ProxyPort.Connect(connection.Item1, connection.Item2);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the proxy that matches the child's input type: Port gives a port, Input gives an
		/// interchangeable input, and Property gives a property. The child's name is reserved again
		/// first.
		/// </summary>
		private void CreateProxyPortsAndInputs(IDesignTimeBlock proxyOwner, PortDirection direction,
							DynamicPortDescriptor descriptorDisplayName,
							IPortDescriptor descriptorEventPort,
							StringBlockPropertyDescriptor displayNameDescriptor,
							EnumBlockPropertyDescriptor<PortType> typeDescriptor,
							EnumBlockPropertyDescriptor<PossiblePortModes> modesDescriptor)
		{
			// When this lookup returns null, as the check below allows, inputType stays Port and
			// only a proxy port is built.
			var inType = (DesignTimeBlockProperty<InputType>)proxyOwner.GetProperty<InputType, InputType>(InputBlock.InputTypeDescriptor);

			// A rebuild keeps the name that RemoveProxyPortsAndInputs released.
			(proxyOwner.Type == InputBlock.Type ? _uniqueDisplayNames : _templateUniqueDisplayNames).RegisterNameWithoutCheck(proxyOwner.DisplayName);



			var inputType = InputType.Port;
			if (inType != null)
			{
				inputType = inType.Value;
				// The input type's handler is taken off before it is added, so it is held once.
				inType.PropertyChanged -=
					OnProxyInputTypeChanged;
				inType.PropertyChanged +=
					OnProxyInputTypeChanged;
			}


			switch (inputType)
			{
				case InputType.Port:
				{
					// The parameter named descriptorDisplayName carries the child's data port
					// descriptor.
					CreateProxyPort(proxyOwner, direction, descriptorDisplayName, descriptorEventPort, displayNameDescriptor, typeDescriptor, modesDescriptor);
					break;
				}
				case InputType.Input:
				{
					CreateProxyInput(proxyOwner);
					break;
				}
				case InputType.Property:
				{
					CreateProxyProperty(proxyOwner);
					break;
				}
				default:
				{
					// Any InputType value other than the three handled here is rejected.
					throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Removes the proxy for one child and detaches the handlers that the create methods
		/// attached. The dictionaries are checked in the order port, property, input, and only the
		/// first one holding the child's Id is handled.
		/// </summary>
		private void RemoveProxyPortsAndInputs(IDesignTimeBlock proxyOwner,
											StringBlockPropertyDescriptor displayNameDescriptor,
											EnumBlockPropertyDescriptor<PortType> typeDescriptor)
		{
			// The name is released from the set that holds it. A rebuild reserves it again in
			// CreateProxyPortsAndInputs.
			var names = proxyOwner.Type == InputBlock.Type ? _uniqueDisplayNames : _templateUniqueDisplayNames;
			// Releasing here pairs with the reservation at the start of CreateProxyPortsAndInputs.
			names.ReleaseName(proxyOwner.DisplayName);

			if (_portProxyById.TryGetValue(proxyOwner.Id, out var proxyData))
			{
				var realProxy = proxyData.ProxyPort;
				// The proxy is found by identifier among this block's ports. If no port matches,
				// the record is left in the dictionary.
				for (var i = 0; i < Ports.Count; ++i)
				{
					if (Ports[i].Identifier == realProxy.Identifier)
					{
						_portProxyById.Remove(proxyOwner.Id);
						this.RemovePorts(i, 1);
						var blockTypeProp = (DesignTimeBlockProperty<PortType>)proxyOwner.GetProperty<PortType, PortType>(typeDescriptor);
						blockTypeProp.PropertyChanged -=
							OnPortTypeChanged;


						var displayProp = (DesignTimeBlockProperty<string>)proxyOwner.GetProperty<string, string>(displayNameDescriptor);

						displayProp.PropertyChanged -=
							OnProxyDisplayNameChanged;

						// Only data ports have data type and port modes handlers, so event port
						// records skip this part.
						var proxyProp = proxyData.PortDataPort as IDesignTimeDataPort;
						if (proxyProp != null)
						{
							proxyProp.DataTypeChanged -=
								OnOtherBlockDataTypeChanged;

							var proxyPortModes = (DesignTimeBlockProperty<PossiblePortModes>)proxyData.PortModesProperty;
							proxyPortModes.PropertyChanged -=
								OnPortModesChanged;
						}
						var subscribedInputTypeProp = (DesignTimeBlockProperty<InputType>)proxyOwner.GetProperty<InputType, InputType>(InputBlock.InputTypeDescriptor);
						if (subscribedInputTypeProp != null)
						{
							subscribedInputTypeProp.PropertyChanged -=
								OnProxyInputTypeChanged;
						}
						return;
					}
				}
				return;
			}

			// Property proxies have no port modes, but their own DataTypeChanged handler from
			// CreateProxyProperty is detached.
			if (_propertyProxyById.TryGetValue(proxyOwner.Id, out var proxyProperty))
			{
				var realProperty = proxyProperty.ProxyProperty;
				for (var i = 0; i < Properties.Count; ++i)
				{
					if (Properties[i].Identifier == realProperty.Identifier)
					{
						_propertyProxyById.Remove(proxyOwner.Id);
						this.RemoveProperties(i, 1);
						var displayProp = (DesignTimeBlockProperty<string>)proxyOwner.GetProperty<string, string>(displayNameDescriptor);
						displayProp.PropertyChanged -=
							OnProxyDisplayNameChanged;

						var proxyProp = proxyProperty.PropertyDataPort as IDesignTimeDataPort;
						if (proxyProp != null)
						{
							proxyProp.DataTypeChanged -=
								OnOtherBlockDataTypeChanged;
						}

						proxyProperty.ProxyProperty.DataTypeChanged -=
							OnPortDataTypeChanged;

						return;
					}
				}
				return;
			}

			// Input proxies also detach the content-changed handler that copies IsActive values.
			if (_inputProxyById.TryGetValue(proxyOwner.Id, out var proxyInput))
			{
				var realInput = proxyInput.ProxyInput;
				for (var i = 0; i < InterchangeableInputs.Count; ++i)
				{
					if (InterchangeableInputs[i].Identifier == realInput.Identifier)
					{
						_inputProxyById.Remove(proxyOwner.Id);
						this.RemoveInterchangeableInputs(i, 1);
						var displayProp = (DesignTimeBlockProperty<string>)proxyOwner.GetProperty<string, string>(displayNameDescriptor);
						displayProp.PropertyChanged -=
							OnProxyDisplayNameChanged;

						var proxyProp = proxyInput.InputDataPort as IDesignTimeDataPort;
						if (proxyProp != null)
						{
							proxyProp.DataTypeChanged -=
								OnOtherBlockDataTypeChanged;

							var proxyPortModes = (DesignTimeBlockProperty<PossiblePortModes>)proxyInput.PortModesProperty;
							proxyPortModes.PropertyChanged -=
								OnPortModesChanged;
						}

						proxyInput.ProxyInput.CurrentContentChanged -=
							OnProxyInputContentChanged;

						return;
					}
				}
			}
		}

		/// <summary>
		/// Picks a data or event proxy from the child's port type, then listens for port type
		/// changes so the proxy can be rebuilt when the type changes.
		/// </summary>
		private void CreateProxyPort(IDesignTimeBlock proxyOwner, PortDirection direction,
							DynamicPortDescriptor descriptorDisplayName,
							IPortDescriptor descriptorEventPort,
							StringBlockPropertyDescriptor displayNameDescriptor,
							EnumBlockPropertyDescriptor<PortType> typeDescriptor,
							EnumBlockPropertyDescriptor<PossiblePortModes> modesDescriptor)
		{
			var portTypeProperty = (DesignTimeBlockProperty<PortType>)proxyOwner.GetProperty<PortType, PortType>(typeDescriptor);
			if (portTypeProperty.Value == PortType.Data)
			{
				CreateProxyDataPort(proxyOwner, direction, descriptorDisplayName, displayNameDescriptor, modesDescriptor);
			}
			else
			{
				CreateProxyEventPort(proxyOwner, descriptorEventPort, displayNameDescriptor);
			}
			portTypeProperty.PropertyChanged +=
				OnPortTypeChanged;
		}

		/// <summary>
		/// Creates or refreshes the data proxy port for a child block. A new proxy gets the
		/// identifier "&lt;block Id&gt;&lt;separator&gt;&lt;child port identifier&gt;", the child's
		/// modes converted by ConvertAllowedPortModes, and the child's current data type. An
		/// existing proxy is removed and added again, and its first signal flag is carried across.
		/// </summary>
		private void CreateProxyDataPort(IDesignTimeBlock proxyOwner, PortDirection direction,
							DynamicPortDescriptor descriptorDisplayName,
							StringBlockPropertyDescriptor displayNameDescriptor,
							EnumBlockPropertyDescriptor<PossiblePortModes> modesDescriptor)
		{
			var blockDataPort = (IDesignTimeDataPort)proxyOwner.GetPort(descriptorDisplayName);

			var displayName = (DesignTimeBlockProperty<string>)proxyOwner.GetProperty<string, string>(displayNameDescriptor);

			var allowedModeProperty = (DesignTimeBlockProperty<PossiblePortModes>)proxyOwner.GetProperty<PossiblePortModes, PossiblePortModes>(modesDescriptor);
			if (!_portProxyById.TryGetValue(proxyOwner.Id, out var proxyData))
			{
				IPortDescriptor proxyPortDescriptor =
					new DynamicPortDescriptor(
						GetSubMonikerFromIdentifier(proxyOwner.Id.ToString(),
							blockDataPort.Identifier),
						displayName.Value, direction, ConvertAllowedPortModes(allowedModeProperty.Value), null, MonikerHelper.Default);
				var proxyPorts = CreateDesignTimePorts(new List<IPortDescriptor>{ proxyPortDescriptor });
				((DesignTimePort)proxyPorts[0]).CurrentDataType = blockDataPort.CurrentDataType;
				// An InvalidOperationException from AddPorts is caught, and the record below is
				// still created.
				try
				{
					AddPorts(proxyPorts);
				}
				catch (InvalidOperationException)
				{
				}


				proxyData = new ProxyPortProxy
				{
					ProxyPort = proxyPorts[0],
					PortDataPort = blockDataPort,
					PortModesProperty = allowedModeProperty
				};
				_portProxyById.Add(proxyOwner.Id, proxyData);
			}
			else
			{
				proxyData.PortDataPort = blockDataPort;
				proxyData.PortModesProperty = allowedModeProperty;

				var proxyPorts = new[] { proxyData.ProxyPort };

				// Workaround to get rid of the ports in the Real Workflow Instance, too.
				var persistentSignalFlag = (proxyData.ProxyPort.Direction == PortDirection.Out
												  && proxyData.ProxyPort.SignalFlags.Count > 0)
					? PersistentModelWriter.SavePersistentSignalFlag(proxyData.ProxyPort.Owner.Owner.GetSignalFlag(proxyData.ProxyPort.SignalFlags[0]))
					: null;
				{
					RemovePorts(proxyPorts);
				}

				try
				{
					if (persistentSignalFlag != null)
					{
						// The saved flag is loaded again with the same port list and tied to the
						// port in both directions before the port is added back.
						var signalFlag = PersistentModelReader.LoadPersistentSignalFlag(
							proxyData.ProxyPort.Owner.Owner,
							persistentSignalFlag,
							proxyPorts);
						signalFlag.AddPort(proxyData.ProxyPort);
						proxyData.ProxyPort.AddSignalFlag(signalFlag.Id);
					}
					AddPorts(proxyPorts);
				}
				catch (InvalidOperationException)
				{
				}
			}


			// These handlers are attached on every call; RemoveProxyPortsAndInputs detaches one
			// subscription of each.
			displayName.PropertyChanged +=
				OnProxyDisplayNameChanged;
			blockDataPort.DataTypeChanged +=
				OnOtherBlockDataTypeChanged;
			allowedModeProperty.PropertyChanged +=
				OnPortModesChanged;
		}

		/// <summary>
		/// Creates or refreshes the event proxy port for a child block. The proxy's direction is
		/// the reverse of the child's: a child EventIn port gives an EventOut proxy, and any other
		/// child port gives an EventIn proxy.
		/// </summary>
		private void CreateProxyEventPort(IDesignTimeBlock proxyOwner, IPortDescriptor descriptor, StringBlockPropertyDescriptor displayNameDescriptor)
		{
			var displayName = (DesignTimeBlockProperty<string>)proxyOwner.GetProperty<string, string>(displayNameDescriptor);
			var designTimePort = proxyOwner.GetPort(descriptor);

			if (!_portProxyById.TryGetValue(proxyOwner.Id, out var proxyData))
			{
				IPortDescriptor proxyPortDescriptor;
				if (designTimePort is IDesignTimeEventInPort)
				{
					proxyPortDescriptor = new EventOutPortDescriptor(GetSubMonikerFromIdentifier(proxyOwner.Id.ToString(), designTimePort.Identifier), displayName.Value, null);
				}
				else
				{
					proxyPortDescriptor = new EventInPortDescriptor(GetSubMonikerFromIdentifier(proxyOwner.Id.ToString(), designTimePort.Identifier), displayName.Value, null);
				}

				var proxyPorts = CreateDesignTimePorts(new List<IPortDescriptor>{ proxyPortDescriptor });
				AddPorts(proxyPorts);

				proxyData = new ProxyPortProxy
				{
					ProxyPort = proxyPorts[0],
					PortDataPort = designTimePort
				};
				_portProxyById.Add(proxyOwner.Id, proxyData);
			}
			else
			{
				proxyData.PortDataPort = designTimePort;

				// Workaround to get rid of the ports in the Real Workflow Instance, too.
				var proxyPorts = new[] { proxyData.ProxyPort };
				// The same port object is removed and added again, keeping its identifier.
				RemovePorts(proxyPorts);
				AddPorts(proxyPorts);
			}


			displayName.PropertyChanged +=
				OnProxyDisplayNameChanged;
		}


		/// <summary>
		/// Creates or refreshes the interchangeable-input proxy for an input block of type Input.
		/// The descriptor pairs a data port using the child's modes with a bool property labelled
		/// "&lt;name&gt; (&lt;active word&gt;)", and both share one identifier. The port content is
		/// shown first and takes the child port's data type and name.
		/// </summary>
		private void CreateProxyInput(IDesignTimeBlock proxyOwner)
		{
			var otherPort = (IDesignTimeDataPort)proxyOwner.GetPort(InputBlock.DataPortDescriptor);

			var displayName = (DesignTimeBlockProperty<string>)proxyOwner.GetProperty<string, string>(InputBlock.DisplayNameDescriptor);

			var allowedModeProperty = (DesignTimeBlockProperty<PossiblePortModes>)proxyOwner.GetProperty<PossiblePortModes, PossiblePortModes>(InputBlock.PortModesDescriptor);

			if (!_inputProxyById.TryGetValue(proxyOwner.Id, out var proxyData))
			{
				var proxyPortDescriptor =
					new InterchangeableInputDescriptor(
						new DynamicPortDescriptor(GetSubMonikerFromIdentifier(proxyOwner.Id.ToString(), otherPort.Identifier), displayName.Value,
							PortDirection.In, ConvertAllowedPortModes(allowedModeProperty.Value), null, MonikerHelper.Default), new BoolBlockPropertyDescriptor(GetSubMonikerFromIdentifier(proxyOwner.Id.ToString(), otherPort.Identifier),displayName.Value + @" (" + Resources.ActiveBlockPropertyName + @")", false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, ShowManagement.Interface.Resources.ShowControlPropertyCategory, null, MonikerHelper.Default),
						InterchangeableInputType.Port
					);
				var proxyInputs = CreateDesignTimeInterchangableInputs(new List<InterchangeableInputDescriptor> { proxyPortDescriptor });
				((IDesignTimeDataPort)proxyInputs[0].CurrentContent).CurrentDataType = otherPort.CurrentDataType;
				((IDesignTimeDataPort)proxyInputs[0].CurrentContent).DisplayName = displayName.Value;
				AddInterchangeableInputs(proxyInputs);

				proxyData = new ProxyInterchangeableInputProxy
				{
					ProxyInput = proxyInputs[0],
					InputDataPort = otherPort,
					PortModesProperty = allowedModeProperty
				};
				_inputProxyById.Add(proxyOwner.Id, proxyData);
			}
			else
			{
				// An existing input keeps its object; only its name and child references are
				// refreshed before it is removed and added again.
				proxyData.ProxyInput.CurrentContent.DisplayName = displayName.Value;

				proxyData.InputDataPort = otherPort;
				proxyData.PortModesProperty = allowedModeProperty;

				// Workaround to get rid of the inputs in the Real Workflow Instance, too.
				var proxyInputs = new[] { proxyData.ProxyInput };
				RemoveInterchangeableInputs(proxyInputs);
				AddInterchangeableInputs(proxyInputs);
			}

			// Listen to changes on the CurrentContent.
			proxyData.ProxyInput.CurrentContentChanged +=
				OnProxyInputContentChanged;


			displayName.PropertyChanged +=
				OnProxyDisplayNameChanged;
			otherPort.DataTypeChanged +=
				OnOtherBlockDataTypeChanged;
			allowedModeProperty.PropertyChanged +=
				OnPortModesChanged;
		}


		/// <summary>
		/// Creates the property proxy for an input block of type Property. The bool descriptor is
		/// handed to the child port's data type, so the resulting property takes that type. The
		/// cast needs the child port's CurrentDataType to be a BlockDataType.
		/// </summary>
		private void CreateProxyProperty(IDesignTimeBlock proxyOwner)
		{
			var otherPort = (IDesignTimeDataPort)proxyOwner.GetPort(InputBlock.DataPortDescriptor);

			var displayName = (DesignTimeBlockProperty<string>)proxyOwner.GetProperty<string, string>(InputBlock.DisplayNameDescriptor);

			if (!_propertyProxyById.TryGetValue(proxyOwner.Id, out var proxyData))
			{
				BlockPropertyDescriptor proxyPropDescriptor =
					new BoolBlockPropertyDescriptor(GetSubMonikerFromIdentifier(proxyOwner.Id.ToString(), otherPort.Identifier),
						displayName.Value + @" (" + Resources.ActiveBlockPropertyName + @")",
						false, WorkflowPropertyAccess.DesignTimeRuntimeReadable, ShowManagement.Interface.Resources.ShowControlPropertyCategory, null, MonikerHelper.Default);
				var copiedPropDescriptor = ((BlockDataType)otherPort.CurrentDataType).CreatePropertyDescriptor(proxyPropDescriptor);
				var proxyProperty = copiedPropDescriptor.CreateDesignTimeInstance(this);
				// The instance is shown with the child's plain name, not the "(<active word>)"
				// label of the descriptor.
				proxyProperty.DisplayName = displayName.Value;
				AddProperties(new List<IDesignTimeBlockProperty>{ proxyProperty });

				proxyData = new ProxyPropertyProxy
				{
					ProxyProperty = proxyProperty,
					PropertyDataPort = otherPort
				};

				// Type changes on the proxy property are sent back to the child port by
				// OnPortDataTypeChanged, the reverse of OnOtherBlockDataTypeChanged.
				proxyProperty.DataTypeChanged +=
					OnPortDataTypeChanged;

				_propertyProxyById.Add(proxyOwner.Id, proxyData);
			}
			else
			{
				// An existing record only gets its child port reference refreshed; the property
				// itself is kept.
				proxyData.PropertyDataPort = otherPort;
			}


			displayName.PropertyChanged +=
				OnProxyDisplayNameChanged;
			otherPort.DataTypeChanged +=
				OnOtherBlockDataTypeChanged;
		}



		/// <summary>
		/// Removes the proxies of all owned blocks.
		/// </summary>
		private void RemoveAllProxies()
		{
			// The child blocks are gathered first, because RemoveProxyPortsAndInputs removes
			// dictionary entries, and changing a Dictionary while enumerating its Values throws
			// InvalidOperationException.
			var proxyBlocks = new List<IDesignTimeBlock>();
			foreach (var proxyData in _portProxyById.Values)
			{
				if (proxyData.PortDataPort != null)
				{
					proxyBlocks.Add(proxyData.PortDataPort.Owner);
				}
			}
			foreach (var proxyData in _inputProxyById.Values)
			{
				if (proxyData.InputDataPort != null)
				{
					proxyBlocks.Add(proxyData.InputDataPort.Owner);
				}
			}
			foreach (var proxyData in _propertyProxyById.Values)
			{
				if (proxyData.PropertyDataPort != null)
				{
					proxyBlocks.Add(proxyData.PropertyDataPort.Owner);
				}
			}

			for (var i = 0; i < proxyBlocks.Count; ++i)
			{
				var otherBlock = proxyBlocks[i];
				// Only input and output blocks have proxies to remove; other owners are skipped.
				if (otherBlock.Type == InputBlock.Type)
				{
					RemoveProxyPortsAndInputs(otherBlock, InputBlock.DisplayNameDescriptor, InputBlock.PortTypeDescriptor);
				}
				else if (otherBlock.Type == OutputBlock.Type)
				{
					RemoveProxyPortsAndInputs(otherBlock, OutputBlock.DisplayNameDescriptor, OutputBlock.PortTypeDescriptor);
				}
			}

			// Both name sets are emptied, so names that were not released above are freed as well.
			_uniqueDisplayNames.Clear();
			_templateUniqueDisplayNames.Clear();
		}




		#region OnOtherBlockChanged

		/// <summary>
		/// Called when the blocks of the owning workflow are changed.
		/// </summary>
		private void OnBlocksChanged(object _, ListChangedEventArgs<IDesignTimeBlock> e)
		{
			// A reset removes every proxy and builds no new ones.
			if (e.Action == ListAction.Reset)
			{
				RemoveAllProxies();
				return;
			}

			// Removed blocks are handled before added ones, so a block that leaves and returns in
			// one change frees its name before it is suggested again.
			if (e.OldItems != null)
			{
				for (var i = 0; i < e.OldItems.Count; ++i)
				{
					var oldBlock = e.OldItems[i];
					// The same self and tab filter as AddBlockProxy, so only this template's
					// children are handled.
					if (this == oldBlock || oldBlock.ShowTab != Id)
					{
						continue;
					}

					if (oldBlock.Type == InputBlock.Type)
					{
						var displayNameProperty = oldBlock.GetProperty<string, string>(InputBlock.DisplayNameDescriptor);
						// The changing handler is detached before the proxy is removed;
						// RemoveProxyPortsAndInputs does not detach it.
						displayNameProperty.PropertyChanging -=
							OnBlockDisplayNameChanging;
						RemoveProxyPortsAndInputs(oldBlock, InputBlock.DisplayNameDescriptor, InputBlock.PortTypeDescriptor);
					}
					else if (oldBlock.Type == OutputBlock.Type)
					{
						var displayNameProperty = oldBlock.GetProperty<string, string>(OutputBlock.DisplayNameDescriptor);
						displayNameProperty.PropertyChanging -=
							OnPortProxyDisplayNameChanging;
						RemoveProxyPortsAndInputs(oldBlock, OutputBlock.DisplayNameDescriptor, OutputBlock.PortTypeDescriptor);
					}
					else if (Owner.BlockDictionary[oldBlock.Type].CreatesInstanceBasedBlocks)
					{
						RemoveTemplateDisplayNameProperty(oldBlock);
					}
				}
			}

			if (e.NewItems != null)
			{
				for (var i = 0; i < e.NewItems.Count; ++i)
				{
					AddBlockProxy(e.NewItems[i]);
				}
			}
		}

		/// <summary>
		/// Called after the input type of an input block is changed.
		/// </summary>
		private void OnProxyInputTypeChanged(object _, DesignTimeBlockPropertyEventArgs e)
		{
			// Only input blocks have an input type. For example, switching from Port to Property
			// removes the port record and creates a property record.
			var otherBlock = (InputBlockProxy)e.Property.Owner;
			RemoveProxyPortsAndInputs(otherBlock,
									InputBlock.DisplayNameDescriptor,
									InputBlock.PortTypeDescriptor);
			CreateProxyPortsAndInputs(otherBlock,
				PortDirection.In, InputBlock.DataPortDescriptor, InputBlock.EventPortDescriptor,
				InputBlock.DisplayNameDescriptor, InputBlock.PortTypeDescriptor, InputBlock.PortModesDescriptor);
		}

		/// <summary>
		/// Called after the port type of an input or output block is changed.
		/// </summary>
		private void OnPortTypeChanged(object _, DesignTimeBlockPropertyEventArgs e)
		{
			// Switching between data and event replaces the proxy, for example an event proxy port
			// becomes a data proxy port.
			if (e.Property.Owner is InputBlockProxy inputBlock)
			{
				RemoveProxyPortsAndInputs(inputBlock,
										InputBlock.DisplayNameDescriptor,
										InputBlock.PortTypeDescriptor);
				CreateProxyPortsAndInputs(inputBlock,
					PortDirection.In, InputBlock.DataPortDescriptor, InputBlock.EventPortDescriptor,
					InputBlock.DisplayNameDescriptor, InputBlock.PortTypeDescriptor, InputBlock.PortModesDescriptor);
				return;
			}

			// Any owner that is not an input block is treated as an output block, and the cast
			// throws otherwise.
			var outputBlock = (OutputBlockProxy)e.Property.Owner;
			RemoveProxyPortsAndInputs(outputBlock,
									OutputBlock.DisplayNameDescriptor,
									OutputBlock.PortTypeDescriptor);
			CreateProxyPortsAndInputs(outputBlock,
				PortDirection.Out, OutputBlock.DataPortDescriptor, OutputBlock.EventPortDescriptor,
				OutputBlock.DisplayNameDescriptor, OutputBlock.PortTypeDescriptor, OutputBlock.PortModesDescriptor);
		}

		/// <summary>
		/// Called after the port modes of an input or output block are changed.
		/// </summary>
		private void OnPortModesChanged(object _, DesignTimeBlockPropertyEventArgs e)
		{
			// Modes change the proxy's descriptor, so the proxy is rebuilt through ChangeBlocks,
			// which keeps its connections.
			ChangeBlocks(e.Property.Owner);
		}

		/// <summary>
		/// When an interchangeable input switches to its property content, the child's IsActive
		/// value is copied into it. It does nothing while the model is loading.
		/// </summary>
		private void OnProxyInputContentChanged(object __, ValueChangedEventArgs<IInterchangeableInputContent> e)
		{
			if (Owner.IsModelLoading)
			{
				return;
			}


			if (e.NewValue is IDesignTimeBlockProperty blockProperty)
			{
				var blockId = GetBlockGuidFromIdentifier(blockProperty.Identifier);
				// A Guid.Empty result means the identifier did not split into exactly a Guid and
				// one more part, so nothing is copied.
				if (blockId != Guid.Empty &&
					_inputProxyById.TryGetValue(blockId, out var proxy))
				{
					var isActiveProperty = proxy.InputDataPort.Owner.FindPropertyByIdentifier(InputBlockProxy.IsActivePropertyIdentifier);
					if (isActiveProperty != null)
					{
						blockProperty.Value = isActiveProperty.Value;
					}
				}
			}
		}

		/// <summary>
		/// Forwards a data type change from a child port to its proxy. The sender's owner Id
		/// selects the record, and the dictionaries are checked in the order port, property, input.
		/// </summary>
		private void OnOtherBlockDataTypeChanged(object sender, ValueChangedEventArgs<IBlockDataType> e)
		{
			if (_portProxyById.TryGetValue(((IDesignTimePort)sender).Owner.Id, out var portProp))
			{
				var proxyPort = (DesignTimePort)portProp.ProxyPort;
				proxyPort.CurrentDataType = e.NewValue;
			}
			else
			{
				if (_propertyProxyById.TryGetValue(((IDesignTimePort)sender).Owner.Id, out var propProp))
				{
					propProp.ProxyProperty.CurrentDataType = e.NewValue;
				}
				else
				{
					if (_inputProxyById.TryGetValue(((IDesignTimePort)sender).Owner.Id, out var inputProp))
					{
						// An input shows either a port or a property, so the type goes to
						// whichever is current.
						if (inputProp.ProxyInput.CurrentContentType == InterchangeableInputType.Port)
						{
							((IDesignTimeDataPort)inputProp.ProxyInput.CurrentContent).CurrentDataType = e.NewValue;
						}
						else
						{
							((IDesignTimeBlockProperty)inputProp.ProxyInput.CurrentContent).CurrentDataType = e.NewValue;
						}
					}
				}
			}
		}

		/// <summary>
		/// Looks up a property record by the Id of the sender property's owner and, when one
		/// exists, copies the new type onto that record's child data port.
		/// </summary>
		private void OnPortDataTypeChanged(object sender, ValueChangedEventArgs<IBlockDataType> e)
		{
			if (_propertyProxyById.TryGetValue(((IDesignTimeBlockProperty)sender).Owner.Id, out var propProp))
			{
				var dataPort = (DesignTimePort)propProp.PropertyDataPort;
				dataPort.CurrentDataType = e.NewValue;
			}
		}

		/// <summary>
		/// While this template has an empty ShowTab, it rejects giving a child's pair property a
		/// non-empty Guid: it warns, and the thrown exception stops the change. A change to
		/// Guid.Empty, or any change while the template has a tab, passes.
		/// </summary>
		private void OnInstancePairPropertyChanging(object _, DesignTimeBlockPropertyChangingEventArgs e)
		{
			if (ShowTab == Guid.Empty &&
				e.NewValue is Guid newShowTab &&
				newShowTab != Guid.Empty)
			{
				var message = Resources.TemplateChildBlocksDoNotSupportShowTab;
				_notifier.Warn(message);
				throw new InvalidOperationException(message);
			}
		}




		/// <summary>
		/// Called after the DisplayName of an owning DesignTimeBlock is changed.
		/// </summary>
		private void OnBlockDisplayNameChanged(object sender, ValueChangedEventArgs<string> e)
		{
			// Only blocks registered by AddTemplateDisplayNameProperty are relabelled; the text
			// matches the one built there.
			if (sender is IDesignTimeBlock otherBlock &&
				_displayNameToBlockProxy.TryGetValue(otherBlock, out var proxyProp))
			{
				proxyProp.DisplayName = otherBlock.DisplayName + @" " + Resources.SettingModePropertyName.ToLower();
			}
		}

		/// <summary>
		/// Called as soon as the display name of an output block is about to be changed.
		/// </summary>
		private void OnPortProxyDisplayNameChanging(object _, DesignTimeBlockPropertyChangingEventArgs x)
		{
			var newValue = (string)x.NewValue;
			var updatedValue = _templateUniqueDisplayNames.SuggestName(newValue, false);
			if (newValue != updatedValue)
			{
				_templateUniqueDisplayNames.ReleaseName(updatedValue);

				var message = Resources.BlockDisplayNameExists;
				_notifier.Error(message);
				throw new ArgumentException(message);
			}
			_templateUniqueDisplayNames.ReleaseName((string)x.OldValue);
		}

		/// <summary>
		/// The same check as OnPortProxyDisplayNameChanging, applied to input names in
		/// _uniqueDisplayNames.
		/// </summary>
		private void OnBlockDisplayNameChanging(object _, DesignTimeBlockPropertyChangingEventArgs x)
		{
			var newValue = (string)x.NewValue;
			var updatedValue = _uniqueDisplayNames.SuggestName(newValue, false);
			if (newValue != updatedValue)
			{
				_uniqueDisplayNames.ReleaseName(updatedValue);

				var message = Resources.BlockDisplayNameExists;
				_notifier.Error(message);
				throw new ArgumentException(message);
			}
			_uniqueDisplayNames.ReleaseName((string)x.OldValue);
		}



		/// <summary>
		/// Called after the display name of a proxied input or output block is changed.
		/// </summary>
		private void OnProxyDisplayNameChanged(object sender, DesignTimeBlockPropertyEventArgs e)
		{
			// The dictionaries are checked in the order port, property, input, and the first
			// record found takes the new name.
			if (_portProxyById.TryGetValue(((IDesignTimeBlockProperty)sender).Owner.Id, out var portProp))
			{
				portProp.ProxyPort.DisplayName = (string)e.Property.Value;
				return;
			}
			if (_propertyProxyById.TryGetValue(((IDesignTimeBlockProperty)sender).Owner.Id, out var propProp))
			{
				propProp.ProxyProperty.DisplayName = (string)e.Property.Value;
				return;
			}
			if (_inputProxyById.TryGetValue(((IDesignTimeBlockProperty)sender).Owner.Id, out var inputProp))
			{
				// For inputs only the current content is renamed, whether it is the port or the
				// property.
				inputProp.ProxyInput.CurrentContent.DisplayName = (string)e.Property.Value;
			}
		}

		#endregion

		#endregion



		#region Types

		/// <summary>
		/// ProxyPort is the port on this block, PortDataPort is the child's data or event port, and
		/// PortModesProperty is the child's modes property, which stays null for event ports.
		/// </summary>
		private class ProxyPortProxy
		{
			public IDesignTimePort ProxyPort;
			public IDesignTimePort PortDataPort;
			public IDesignTimeBlockProperty PortModesProperty;
		}

		/// <summary>
		/// ProxyInput is the input on this block, InputDataPort is the child's data port, and
		/// PortModesProperty is the child's modes property.
		/// </summary>
		private class ProxyInterchangeableInputProxy
		{
			public IDesignTimeInterchangeableInput ProxyInput;
			public IDesignTimePort InputDataPort;
			public IDesignTimeBlockProperty PortModesProperty;
		}

		/// <summary>
		/// ProxyProperty is the property on this block, and PropertyDataPort is the child's data
		/// port.
		/// </summary>
		private class ProxyPropertyProxy
		{
			public IDesignTimeBlockProperty ProxyProperty;
			public IDesignTimePort PropertyDataPort;
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Joins the child block Id and a port identifier into a proxy identifier, and
		/// GetBlockGuidFromIdentifier reads it back.
		/// </summary>
		private static string GetSubMonikerFromIdentifier(string identifier, string portIdentifier)
		{
			return identifier + DesignTimeBlock.IDENTIFIER_SEPARATOR + portIdentifier;
		}

		/// <summary>
		/// Returns the Guid before the first ':' when the identifier has exactly two parts; for
		/// example, "&lt;guid&gt;:&lt;port&gt;" gives the Guid. More or fewer parts, or a prefix
		/// that is not a Guid, give Guid.Empty, because TryParse sets Guid.Empty on failure.
		/// </summary>
		private static Guid GetBlockGuidFromIdentifier(string identifier)
		{
		    // Get umbrella Block guid.
			var blockId = Guid.Empty;
			var splitIdentifiers = identifier.Split(new[] { ':' });
			if (splitIdentifiers.Length == 2)
			{
				Guid.TryParse(splitIdentifiers[0], out blockId);
			}
			return blockId;
		}

		/// <summary>
		/// Maps each PossiblePortModes value to the AllowedPortModes value of the same name; any
		/// other value throws ArgumentOutOfRangeException.
		/// </summary>
		private static AllowedPortModes ConvertAllowedPortModes(PossiblePortModes props)
		{
			AllowedPortModes allowedMode;
		    switch (props)
            {
                case PossiblePortModes.Active:
                    allowedMode = AllowedPortModes.Active;
                    break;
                case PossiblePortModes.Passive:
                    allowedMode = AllowedPortModes.Passive;
                    break;
                case PossiblePortModes.Both:
                    allowedMode = AllowedPortModes.Both;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
		    return allowedMode;
		}

		#endregion
	}

	#endregion
}
