/*
 * Mirrors the inner blocks of a block template onto the template block itself, so each input or
 * output block placed on the template's tab shows up as a port, interchangeable input or property
 * of the template. Persisted members are rebuilt in OnPreBlockLoading and tied back to their inner
 * blocks in OnParentModelLoaded. From then on, the owner's BlocksChanged event and handlers on
 * each inner block's name, port type, input type, port modes and data type keep the mirror
 * current. Three maps keyed by inner block id link every mirrored member to the inner port and
 * properties it copies. Mirrored identifiers take the form innerBlockId:innerPortId, so the block
 * id can be parsed back. Two name sets keep input names and output names unique, and inner blocks
 * that create instance-based blocks have their display-name property surfaced as well.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Data;
using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Properties;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Persistence;
using SympholightCore.Workflow.ViewModels.BlockEditors;
using ConnectorImageCustomization = SympholightCore.Workflow.Surfaces.Controls.ConnectorImageCustomization;

// cspell:ignore premade

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    /// <summary>
    /// Every inner block is recognised by a ShowTab equal to this block's Id. Most changes rebuild
    /// a member by removing it with RemovedPropertyPort and adding it again with AddPropertyPort,
    /// which is why several handlers call the two in pairs.
    /// </summary>
    internal sealed class TemplateDesignTimeBlock : DesignTimeBlockTemplateModel
    {
        /// <summary>
        /// Joins the inner block id and the inner port id in mirrored identifiers. GetPortId writes
        /// the joined form, while GetPropertyBlockId and the map-building loops split on this
        /// character.
        /// </summary>
        private const char IdentifierSeparator = ':';

        /// <summary>
        /// Mirrored plain ports, keyed by the id of the inner input or output block they come from.
        /// It is filled from persisted ports on load and by AddDataPort and AddEventPort
        /// afterwards.
        /// </summary>
        private readonly Dictionary<Guid, PortHelper> _portMap =
            new Dictionary<Guid, PortHelper>();

        /// <summary>
        /// Mirrored interchangeable inputs, keyed by the id of an inner input block whose InputType
        /// is Input.
        /// </summary>
        private readonly Dictionary<Guid, InterchangeableInputHelper> _interchangeableInputMap =
            new Dictionary<Guid, InterchangeableInputHelper>();

        /// <summary>
        /// Mirrored block properties, keyed by the id of an inner input block whose InputType is
        /// Property.
        /// </summary>
        private readonly Dictionary<Guid, PropertyHelper> _propertyMap =
            new Dictionary<Guid, PropertyHelper>();

        /// <summary>
        /// Display-name properties taken over from inner blocks that create instance-based blocks.
        /// They are keyed by the inner block, so RemoveDisplayNameProperty and
        /// BlockDisplayNameChanged can find them.
        /// </summary>
        private readonly Dictionary<IDesignTimeBlock, IDesignTimeBlockProperty>
            _displayNamePropertyMap =
                new Dictionary<IDesignTimeBlock, IDesignTimeBlockProperty>();

        /// <summary>
        /// Names in use by template input blocks; InputNameProperty_OnPropertyChanging rejects a
        /// rename that clashes with this set.
        /// </summary>
        private readonly UniqueNameComponent _templateInputNames =
            new UniqueNameComponent(string.Empty, null, false, true);

        /// <summary>
        /// Names in use by template output blocks. They are kept apart from the input set, so the
        /// uniqueness checks compare outputs only with outputs.
        /// </summary>
        private readonly UniqueNameComponent _templateOutputNames =
            new UniqueNameComponent(string.Empty, null, false, true);


        public TemplateDesignTimeBlock(
            IDesignTimeWorkflowModel owner,
            double x,
            double y,
            Guid presentationId,
            Guid showTab,
            WorkflowScheduleModes scheduleMode,
            Guid id) :
            base(owner, TemplateBlock.Type, x, y, presentationId, showTab, scheduleMode, id)
        {
            // The subscription lasts for the block's whole life, so blocks added to or removed
            // from this template's tab are mirrored; OnDestroy removes it.
            owner.BlocksChanged += OwnerOnBlocksChanged;
            // A new template takes the tab id as its template id; OnPreBlockLoading overwrites
            // this with the persisted value when loading.
            TemplateId = showTab;
            Version = 1;
        }


        /// <summary>
        /// Identifies the template this block stands for; it is set from the tab id on construction
        /// and from persisted data on loading.
        /// </summary>
        public override Guid TemplateId { get; set; }


        public override int Version { get; set; }


        /// <summary>
        /// Copies each mirrored property's matching inner block IsDefault value into that property.
        /// Properties whose identifier doesn't give a block id, blocks without an IsDefault
        /// property and ids missing from _propertyMap are skipped. Nothing happens while the owner
        /// is still loading.
        /// </summary>
        public void ModelChanged()
        {
            if (Owner.IsModelLoading)
            {
                return;
            }

            for (var i = 0; i < Properties.Count; i++)
            {
                var id = GetPropertyBlockId(Properties[i].Identifier);
                var prop = Owner.FindBlockByBlockId(id)
                    ?.FindPropertyByIdentifier(TemplateInputBlock.IsDefaultIdentifier);
                if (prop == null || !_propertyMap.TryGetValue(id, out var helper))
                {
                    continue;
                }

                // The helper is pointed at the instance now in Properties before the value is
                // written, so later lookups through the map reach that same instance.
                helper.Descriptor = Properties[i];
                helper.Descriptor.Value = prop.Value;
            }
        }


        /// <summary>
        /// Runs after the whole workflow is loaded, when the inner blocks exist. It links each
        /// helper created from persisted data to its inner block's live ports and properties,
        /// reserves the inner names and attaches the handlers that AddBlock would otherwise attach.
        /// The dictionary indexers below expect OnPreBlockLoading to have created an entry for
        /// every inner input and output block of the matching kind.
        /// </summary>
        public override void OnParentModelLoaded()
        {
            for (var i = 0; i < Owner.Blocks.Count; ++i)
            {
                var block = Owner.Blocks[i];

                // Only blocks placed on this template's tab belong to it.
                if (block.ShowTab != Id)
                {
                    continue;
                }

                StringBlockProperty nameProperty = null;
                EnumBlockProperty<PossiblePortModes> portModeProperty = null;
                IDesignTimeDataPort dataPort = null;
                // Set when the persisted port modes differ from the inner block's current
                // PossiblePortModes value; the member is then rebuilt at the end of this
                // iteration.
                var modesChanged = false;

                if (block is TemplateInputBlock)
                {
                    nameProperty = (StringBlockProperty)
                        block.GetProperty(TemplateInput.Name);

                    var portType = (PortType)
                        block.GetPropertyValue(TemplateInput.PortType);

                    // A data input can be mirrored as a port, an interchangeable input or a
                    // property, chosen by its InputType. An event input always takes the
                    // plain-port branch below.
                    if (portType == PortType.Data)
                    {
                        var inputTypeProperty = (EnumBlockProperty<InputType>)
                            block.GetProperty(TemplateInput.InputType);

                        // Attached for data inputs in every mode, so a later InputType switch
                        // rebuilds the member.
                        inputTypeProperty.PropertyChanged += InputTypeChanged;

                        dataPort = block.GetPort(TemplateInput.Data)
                            as DesignTimeDataPort;

                        var inputType = inputTypeProperty.Value;
                        switch (inputType)
                        {
                            case InputType.Port:
                                portModeProperty = (EnumBlockProperty<PossiblePortModes>)
                                    block.GetProperty(TemplateInput.PortModes);
                                // The persisted port was keyed by inner block id in
                                // CreateTemplatePorts. Here the helper receives the inner port and
                                // modes property, which loading couldn't supply.
                                var history = _portMap[block.Id];
                                history.PossiblePortModesProperty = portModeProperty;
                                history.Port = dataPort;
                                history.Descriptor.DisplayName = nameProperty.Value;
                                // Example: persisted modes Both and an inner property set to
                                // Active give Active here. The two differ, so modesChanged becomes
                                // true and UpdatePremadeBlock recreates the port allowing only
                                // Active.
                                var allowedPortModes = ToAllowedPortModes(portModeProperty.Value);
                                modesChanged = ((DataPortDescriptor)history.Descriptor.PortDescriptor).PortModes !=
                                               allowedPortModes;
                                break;

                            case InputType.Input:
                                portModeProperty = (EnumBlockProperty<PossiblePortModes>)
                                    block.GetProperty(TemplateInput.PortModes);
                                var inHistory = _interchangeableInputMap[block.Id];
                                inHistory.PossiblePortModesProperty = portModeProperty;
                                inHistory.DataPort = dataPort;
                                inHistory.Descriptor.CurrentContent.DisplayName = nameProperty.Value;

                                // Only port content carries port modes; property content leaves
                                // modesChanged false.
                                if (inHistory.Descriptor.CurrentContentType ==
                                    InterchangeableInputType.Port)
                                {
                                    var curInputDataPort = (IDesignTimeDataPort)
                                        inHistory.Descriptor.CurrentContent;
                                    var inputAllowedPortModes = ToAllowedPortModes(portModeProperty.Value);

                                    modesChanged = curInputDataPort.PortDescriptor.PortModes !=
                                                        inputAllowedPortModes;
                                }

                                break;

                            // Property members have no port modes, so portModeProperty stays null
                            // and SyncPortMode isn't attached for them.
                            case InputType.Property:
                                var propHistory = _propertyMap[block.Id];
                                propHistory.DataPort = dataPort;
                                propHistory.Descriptor.DisplayName = nameProperty.Value;
                                break;

                            default:
                                // Any InputType value outside the three handled ones aborts the
                                // load.
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                    else
                    {
                        // Event ports have no modes, so only the name and the inner event port are
                        // linked.
                        var templatePortHistory = _portMap[block.Id];
                        templatePortHistory.Descriptor.DisplayName = nameProperty.Value;
                        templatePortHistory.Port = block.GetPort(TemplateInput.Event);
                    }

                    // The loaded name is reserved without a uniqueness check; later renames go
                    // through the changing handler attached next.
                    _templateInputNames.RegisterNameWithoutCheck(nameProperty.Value);
                    nameProperty.PropertyChanging += InputNameProperty_OnPropertyChanging;
                }
                else if (block is TemplateOutputBlock)
                {
                    var templatePortHistory = _portMap[block.Id];

                    nameProperty = (StringBlockProperty)
                        block.GetProperty(TemplateOutput.Name);
                    _templateOutputNames.RegisterNameWithoutCheck(nameProperty.Value);
                    nameProperty.PropertyChanging += OutputNameProperty_OnPropertyChanging;

                    templatePortHistory.Descriptor.DisplayName = nameProperty.Value;

                    var portType = (PortType)
                        block.GetPropertyValue(TemplateOutput.PortType);
                    if (portType == PortType.Data)
                    {
                        portModeProperty = (EnumBlockProperty<PossiblePortModes>)
                            block.GetProperty(TemplateOutput.PortModes);

                        dataPort = (IDesignTimeDataPort)block.GetPort(TemplateOutput.Data);

                        templatePortHistory.PossiblePortModesProperty = portModeProperty;
                        templatePortHistory.Port = dataPort;
                    }
                    else
                    {
                        templatePortHistory.Port = block.GetPort(TemplateOutput.Event);
                    }
                }
                else if (Owner.BlockDictionary[block.Type].CreatesInstanceBasedBlocks)
                {
                    AddDisplayNameProperty(block);
                }

                if (nameProperty != null)
                {
                    nameProperty.PropertyChanged += SyncDisplayNames;

                    // SwitchPortType is attached only for blocks mirrored as plain ports; inputs
                    // mirrored as interchangeable inputs or properties don't get it here.
                    if (_portMap.ContainsKey(block.Id))
                    {
                        ((EnumBlockProperty<PortType>)block.GetProperty(block is TemplateInputBlock ? TemplateInput.PortType : TemplateOutput.PortType))
                            .PropertyChanged += SwitchPortType;
                    }

                    if (portModeProperty != null)
                    {
                        portModeProperty.PropertyChanged += SyncPortMode;
                    }

                    if (dataPort != null)
                    {
                        dataPort.DataTypeChanged += SyncDataTypes;
                    }

                    // The rebuild comes after the handlers are attached. UpdatePremadeBlock
                    // removes and re-adds the member, then restores its connections.
                    if (modesChanged)
                    {
                        UpdatePremadeBlock(block);
                    }
                }
            }
        }


        /// <summary>
        /// After the base pre-destroy step, PreModelChanged removes every mirrored member and
        /// empties both name sets.
        /// </summary>
        protected override void OnPreDestroy()
        {
            base.OnPreDestroy();

            PreModelChanged();
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Unsubscribed before the inner blocks are removed, so their removal no longer reaches
            // OwnerOnBlocksChanged.
            Owner.BlocksChanged -= OwnerOnBlocksChanged;
            // Walks backwards so each removal from Owner.Blocks leaves the indices still to be
            // visited unchanged.
            for (var i = Owner.Blocks.Count - 1; i >= 0; --i)
            {
                var current = Owner.Blocks[i];
                if (current.ShowTab == Id)
                {
                    Owner.RemoveDesignTimeBlock(current);
                }
            }
        }


        /// <summary>
        /// Rebuilds the mirrored members from the persisted block before the inner blocks are
        /// linked. Every identifier across persisted properties, ports and the port or property of
        /// each interchangeable input must be unique. The first repeat throws
        /// InvalidOperationException, with the block's display name in the message.
        /// </summary>
        protected override void OnPreBlockLoading(IPersistentWorkflowBlock source)
        {
            base.OnPreBlockLoading(source);

            TemplateId = source.TemplateId;

            // One set serves all three kinds, so a port sharing an identifier with a property also
            // counts as a duplicate.
            var ids = new HashSet<string>();
            foreach (var parameterXml in source.Properties)
            {
                if (!ids.Add(parameterXml.Identifier))
                {
                    throw new InvalidOperationException(
                        string.Format(
                            Resources.InvalidOperationExceptionDuplicateTemplateIdentifiers,
                            source.DisplayName));
                }
            }

            foreach (var portXml in source.Ports)
            {
                if (!ids.Add(portXml.Identifier))
                {
                    throw new InvalidOperationException(
                        string.Format(
                            Resources.InvalidOperationExceptionDuplicateTemplateIdentifiers,
                            source.DisplayName));
                }
            }

            foreach (var inputXml in source.InterchangeableInputs)
            {
                // An interchangeable input may persist a port, a property or both; each one
                // present is checked.
                if (inputXml.Port != null && !ids.Add(inputXml.Port.Identifier))
                {
                    throw new InvalidOperationException(
                        string.Format(
                            Resources.InvalidOperationExceptionDuplicateTemplateIdentifiers,
                            source.DisplayName));
                }

                if (inputXml.Property != null && !ids.Add(inputXml.Property.Identifier))
                {
                    throw new InvalidOperationException(
                        string.Format(
                            Resources.InvalidOperationExceptionDuplicateTemplateIdentifiers,
                            source.DisplayName));
                }
            }

            // Members are created only while the block has no ports or inputs and exactly one
            // property, so a block that already holds mirrored members doesn't get them twice.
            // Properties are created first, then ports, then inputs.
            if (Ports.Count == 0 &&
                InterchangeableInputs.Count == 0 &&
                Properties.Count == 1)
            {
                CreateTemplateProperties(source.Properties);
                CreateTemplatePorts(source.Ports);
                CreateTemplateInputs(source.InterchangeableInputs);
            }
        }


        /// <summary>
        /// Recreates persisted interchangeable inputs. Each starts as port content allowing Both
        /// modes, with a bool property under the same identifier. OnParentModelLoaded later sets
        /// its name and may rebuild it from the inner block.
        /// </summary>
        private void CreateTemplateInputs(IList<IPersistentWorkflowInterchangeableInput> inputs)
        {
            var descriptors = new List<InterchangeableInputDescriptor>();
            for (var i = 0; i < inputs.Count; i++)
            {
                var inputXml = inputs[i];
                string id;
                string displayName;

                // The identifier comes from the persisted port when there is one and otherwise
                // from the persisted property. A missing display name falls back to the template
                // input's data port name in both cases.
                if (inputXml.Port != null)
                {
                    id = inputXml.Port.Identifier;
                    displayName = inputXml.Port.DisplayName ?? TemplateInput.Data.DisplayName;
                }
                else
                {
                    id = inputXml.Property.Identifier;
                    displayName = inputXml.Property.DisplayName ?? TemplateInput.Data.DisplayName;
                }

                var portDescriptor = new DynamicPortDescriptor(id, displayName,
                    PortDirection.In, AllowedPortModes.Both, null, ConnectorImageCustomization.HiddenConnector);

                var propertyDescriptor = new BoolBlockPropertyDescriptor(id,
                    displayName, false,
                    WorkflowPropertyAccess.DesignTimeRuntimeReadable, TemplateBlockEditorViewModel.InterchangeableInputCategory, null,
                    ConnectorImageCustomization.HiddenConnector);

                var descriptor = new InterchangeableInputDescriptor(portDescriptor,
                    propertyDescriptor, InterchangeableInputType.Port);

                descriptors.Add(descriptor);
            }

            var inputList = CreateDesignTimeInterchangableInputs(descriptors);
            AddInterchangeableInputs(inputList);

            for (var i = 0; i < inputList.Count; ++i)
            {
                var input = inputList[i];
                var history = new InterchangeableInputHelper
                              {
                                  Descriptor = input
                              };
                // The part before the separator is the inner block id, so an identifier B:P is
                // keyed under B. new Guid throws FormatException if that part isn't a Guid, and
                // Add throws on a repeated block id.
                var id = input.Identifier.Split(IdentifierSeparator)[0];
                _interchangeableInputMap.Add(new Guid(id), history);
            }
        }


        /// <summary>
        /// Recreates persisted ports. Data ports become dynamic ports allowing Both modes, and
        /// event ports become event-in or event-out ports by their persisted direction. Missing
        /// display names fall back to the matching default name on TemplateInput or TemplateOutput.
        /// </summary>
        private void CreateTemplatePorts(List<IPersistentWorkflowPort> portsXml)
        {
            var descriptors = new List<IPortDescriptor>();
            for (var i = 0; i < portsXml.Count; i++)
            {
                var portXml = portsXml[i];
                IPortDescriptor descriptor;

                if (portXml.Type == PortType.Data)
                {
                    var displayName = portXml.DisplayName;
                    if (displayName == null)
                    {
                        // The default name depends on direction: in-ports take the template
                        // input's data name, out-ports the template output's.
                        displayName = portXml.Direction == PortDirection.In
                            ? TemplateInput.Data.DisplayName
                            : TemplateOutput.Data.DisplayName;
                    }

                    descriptor = new DynamicPortDescriptor(portXml.Identifier, displayName,
                        portXml.Direction, AllowedPortModes.Both, null, ConnectorImageCustomization.HiddenConnector);
                }
                else if (portXml.Direction == PortDirection.In)
                {
                    descriptor = new EventInPortDescriptor(portXml.Identifier,
                        portXml.DisplayName ?? TemplateInput.Event.DisplayName, null);
                }
                else
                {
                    descriptor = new EventOutPortDescriptor(portXml.Identifier,
                        portXml.DisplayName ?? TemplateOutput.Event.DisplayName, null);
                }

                descriptors.Add(descriptor);
            }

            var ports = CreateDesignTimePorts(descriptors);
            try
            {
                AddPorts(ports);
            }
            catch (InvalidOperationException)
            {
                // If the same block model is used to render both the preview and the design time
                // representation, a block templates ports will be added twice for preview rendering.
                // This is intended way of making the preview control work in newer showfiles.
                // In merged showfiles, block template blocks are loaded once for both design time and preview.
                // Therefore, the call to AddPorts will throw an exception because the there is no remapping 
                // of block template design time block ids to preview block ids. This is acceptable due to 
                // the way merged shows behave on the CF.
            }

            // The map is filled even when AddPorts threw above, so the helpers still refer to the
            // created ports.
            for (var i = 0; i < ports.Count; ++i)
            {
                var port = ports[i];
                var history = new PortHelper
                              {
                                  Descriptor = port
                              };
                var id = port.Identifier.Split(IdentifierSeparator)[0];
                _portMap.Add(new Guid(id), history);
            }
        }


        /// <summary>
        /// Recreates persisted mirrored properties as bool properties whose label carries the input
        /// property postfix. Only identifiers ending with the template input data port identifier
        /// are taken, which fits the B:P form GetPortId builds; other persisted properties are
        /// skipped.
        /// </summary>
        private void CreateTemplateProperties(IList<IPersistentWorkflowProperty> propertiesXml)
        {
            var descriptors = new List<BlockPropertyDescriptor>();
            for (var i = 0; i < propertiesXml.Count; i++)
            {
                var propertyXml = propertiesXml[i];
                if (!propertyXml.Identifier.EndsWith(TemplateInput.Data.Identifier, StringComparison.Ordinal))
                {
                    continue;
                }

                var displayName = propertyXml.DisplayName ?? TemplateInput.Data.DisplayName;
                var descriptor = new BoolBlockPropertyDescriptor(propertyXml.Identifier,
                    displayName + TemplateBlockEditorViewModel.InputPropertyPostfix, false,
                    WorkflowPropertyAccess.DesignTimeRuntimeReadable, TemplateBlockEditorViewModel.InterchangeableInputCategory, null,
                    ConnectorImageCustomization.HiddenConnector);
                descriptors.Add(descriptor);
            }

            var properties = CreateDesignTimeProperties(descriptors);
            AddProperties(properties);

            for (var i = 0; i < properties.Count; ++i)
            {
                var property = properties[i];
                var history = new PropertyHelper
                              {
                                  Descriptor = property
                              };
                var id = property.Identifier.Split(IdentifierSeparator)[0];
                _propertyMap.Add(new Guid(id), history);
            }
        }


        /// <summary>
        /// Mirrors a block newly added to the owner; the template itself and blocks outside its tab
        /// are ignored. Input and output blocks get a unique name from their name set and a rename
        /// guard before their member is built. Other blocks have their display-name property
        /// surfaced, but only if their type creates instance-based blocks.
        /// </summary>
        private void AddBlock(IDesignTimeBlock block)
        {
            if (block == this || block.ShowTab != Id)
            {
                return;
            }

            if (block.Type == TemplateInput.Type)
            {
                // SuggestName keeps the current name when it is free and otherwise yields a
                // different one, so the new block's name doesn't clash with an existing input.
                block.DisplayName = _templateInputNames.SuggestName(block.DisplayName, false);
                block.GetProperty(TemplateInput.Name).PropertyChanging +=
                    InputNameProperty_OnPropertyChanging;
                AddPropertyPort(block, PortDirection.In, TemplateInput.Data,
                    TemplateInput.Event, TemplateInput.Name, TemplateInput.PortType,
                    TemplateInput.PortModes);
                return;
            }

            if (block.Type == TemplateOutput.Type)
            {
                block.DisplayName = _templateOutputNames.SuggestName(block.DisplayName, false);
                block.GetProperty(TemplateOutput.Name).PropertyChanging +=
                    OutputNameProperty_OnPropertyChanging;
                AddPropertyPort(block, PortDirection.Out, TemplateOutput.Data,
                    TemplateOutput.Event, TemplateOutput.Name, TemplateOutput.PortType,
                    TemplateOutput.PortModes);
                return;
            }

            if (Owner.BlockDictionary[block.Type].CreatesInstanceBasedBlocks)
            {
                AddDisplayNameProperty(block);
            }
        }


        /// <summary>
        /// Builds the mirrored member for one inner input or output block, choosing its kind from
        /// the block's InputType. A block whose InputType lookup yields null is built as a plain
        /// port.
        /// </summary>
        private void AddPropertyPort(
            IDesignTimeBlock block,
            PortDirection direction,
            DynamicPortDescriptor portDescriptor,
            IPortDescriptor eventPortDescriptor,
            StringBlockPropertyDescriptor nameProperty,
            EnumBlockPropertyDescriptor<PortType> portTypeProperty,
            EnumBlockPropertyDescriptor<PossiblePortModes> portModesProperty)
        {
            // A rebuild keeps the name that RemovedPropertyPort released.
            (block.Type == TemplateInput.Type ? _templateInputNames : _templateOutputNames).RegisterNameWithoutCheck(block.DisplayName);

            var inputTypeProperty = (EnumBlockProperty<InputType>)
                block.GetProperty(TemplateInput.InputType);

            var inType = InputType.Port;
            if (inputTypeProperty != null)
            {
                inType = inputTypeProperty.Value;
                // Any earlier subscription is removed first, so repeated rebuilds of inputs and
                // properties keep a single handler.
                inputTypeProperty.PropertyChanged -= InputTypeChanged;
                inputTypeProperty.PropertyChanged += InputTypeChanged;
            }

            // Port mirrors the block as a plain port, Input as an interchangeable input and
            // Property as a block property.
            switch (inType)
            {
                case InputType.Port:
                    AddPortPort(block, direction, portDescriptor, eventPortDescriptor, nameProperty,
                        portTypeProperty, portModesProperty);
                    break;

                case InputType.Input:
                    AddPremadeInputPort(block);
                    break;

                case InputType.Property:
                    AddPremadeInputProperty(block);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }


        /// <summary>
        /// Tears down the mirrored member and the handlers belonging to one inner block. The
        /// block's name is released from the name set of its kind; AddPropertyPort reserves it
        /// again when the member is rebuilt.
        /// </summary>
        private void RemovedPropertyPort(
            IDesignTimeBlock block,
            StringBlockPropertyDescriptor nameProperty,
            EnumBlockPropertyDescriptor<PortType> portTypeProperty)
        {
            (block.Type == TemplateInput.Type ? _templateInputNames : _templateOutputNames).ReleaseName(block.DisplayName);

            // The maps are checked in the order port, property, interchangeable input. In the
            // matching map, the member is removed only if its identifier is still found in the
            // live collection, and its map entry goes with it. If the identifier isn't found, the
            // entry and its handlers stay.
            if (_portMap.TryGetValue(block.Id, out var portHistory))
            {
                // The block is a template port block.
                var historyPort = portHistory.Descriptor;
                for (var i = 0; i < Ports.Count; ++i)
                {
                    if (Ports[i].Identifier != historyPort.Identifier)
                    {
                        continue;
                    }

                    _portMap.Remove(block.Id);
                    RemovePorts(i, 1);

                    // Each handler detached here is one that the following AddPropertyPort
                    // attaches again, so a remove-and-rebuild pair leaves a single subscription of
                    // each.
                    var portModeType = (EnumBlockProperty<PortType>)
                        block.GetProperty(portTypeProperty);
                    portModeType.PropertyChanged -= SwitchPortType;

                    var stringProp = (StringBlockProperty)
                        block.GetProperty(nameProperty);
                    stringProp.PropertyChanged -= SyncDisplayNames;

                    var dataPort = portHistory.Port as IDesignTimeDataPort;

                    // Event ports have no modes property, so SyncPortMode is detached only for
                    // data ports.
                    if (dataPort != null)
                    {
                        dataPort.DataTypeChanged -= SyncDataTypes;
                        ((EnumBlockProperty<PossiblePortModes>)portHistory.PossiblePortModesProperty)
                            .PropertyChanged -= SyncPortMode;
                    }

                    var inputTypeProperty = (EnumBlockProperty<InputType>)
                        block.GetProperty(TemplateInput.InputType);
                    if (inputTypeProperty != null)
                    {
                        inputTypeProperty.PropertyChanged -= InputTypeChanged;
                    }

                    return;
                }
            }
            else if (_propertyMap.TryGetValue(block.Id, out var propertyHistory))
            {
                // The block is a template premade input property block.
                var propertyDescriptor = propertyHistory.Descriptor;
                for (var i = 0; i < Properties.Count; ++i)
                {
                    if (Properties[i].Identifier != propertyDescriptor.Identifier)
                    {
                        continue;
                    }

                    _propertyMap.Remove(block.Id);
                    RemoveProperties(i, 1);

                    var stringProp = (StringBlockProperty)
                        block.GetProperty(nameProperty);
                    stringProp.PropertyChanged -= SyncDisplayNames;

                    var dataPort = propertyHistory.DataPort as IDesignTimeDataPort;
                    if (dataPort != null)
                    {
                        dataPort.DataTypeChanged -= SyncDataTypes;
                    }

                    // Property members also carry the reverse data-type link added in
                    // AddPremadeInputProperty, which is removed here.
                    propertyHistory.Descriptor.DataTypeChanged -= PremadeDataTypeChanged;

                    return;
                }
            }
            else if (_interchangeableInputMap.TryGetValue(block.Id, out var inputHistory))
            {
                var descriptor = inputHistory.Descriptor;
                for (var i = 0; i < InterchangeableInputs.Count; ++i)
                {
                    var clientDescriptor = InterchangeableInputs[i];
                    if (clientDescriptor.Identifier != descriptor.Identifier)
                    {
                        continue;
                    }

                    _interchangeableInputMap.Remove(block.Id);
                    RemoveInterchangeableInputs(i, 1);

                    var stringProp = (StringBlockProperty)
                        block.GetProperty(nameProperty);
                    stringProp.PropertyChanged -= SyncDisplayNames;

                    var dataPort = inputHistory.DataPort as IDesignTimeDataPort;
                    if (dataPort != null)
                    {
                        dataPort.DataTypeChanged -= SyncDataTypes;
                        ((EnumBlockProperty<PossiblePortModes>)inputHistory.PossiblePortModesProperty)
                            .PropertyChanged -= SyncPortMode;
                    }

                    // Detaches the handler that copies the IsDefault value into newly chosen
                    // property content.
                    inputHistory.Descriptor.CurrentContentChanged -= InputDescriptorChanged;

                    return;
                }
            }
        }


        /// <summary>
        /// Builds a plain port member, data or event according to the inner block's PortType value.
        /// SwitchPortType is attached so a later type switch rebuilds it.
        /// </summary>
        private void AddPortPort(
            IDesignTimeBlock block,
            PortDirection direction,
            DynamicPortDescriptor portDescriptor,
            IPortDescriptor eventPortDescriptor,
            StringBlockPropertyDescriptor nameProperty,
            EnumBlockPropertyDescriptor<PortType> portTypeProperty,
            EnumBlockPropertyDescriptor<PossiblePortModes> portModesProperty)
        {
            var currentPortType = (EnumBlockProperty<PortType>)
                block.GetProperty(portTypeProperty);
            if (currentPortType.Value == PortType.Data)
            {
                AddDataPort(block, direction, portDescriptor, nameProperty, portModesProperty);
            }
            else
            {
                AddEventPort(block, eventPortDescriptor, nameProperty);
            }

            currentPortType.PropertyChanged += SwitchPortType;
        }


        /// <summary>
        /// Mirrors an inner data port. Without a helper, it creates a dynamic port named after the
        /// inner Name value, with the inner modes converted by ToAllowedPortModes and the inner
        /// data type copied over. With a helper, it refreshes the inner references, then removes
        /// and re-adds the existing port. Either way it attaches the name, data-type and port-mode
        /// handlers.
        /// </summary>
        private void AddDataPort(
            IDesignTimeBlock block,
            PortDirection direction,
            DynamicPortDescriptor premadePortDescriptor,
            StringBlockPropertyDescriptor nameProperty,
            EnumBlockPropertyDescriptor<PossiblePortModes> portModesEnum)
        {
            var premadeDataPort = (IDesignTimeDataPort)block.GetPort(premadePortDescriptor);
            var nameBlock = (StringBlockProperty)block.GetProperty(nameProperty);
            var portModesProperty = (EnumBlockProperty<PossiblePortModes>)
                block.GetProperty(portModesEnum);
            PortHelper portHistory;
            if (!_portMap.TryGetValue(block.Id, out portHistory))
            {
                // With inner block id B and inner port id P the identifier is B:P, which
                // GetPropertyBlockId and the map loops can split back to B.
                var identifier = GetPortId(block.Id.ToString(), premadeDataPort.Identifier);
                DataPortDescriptor descriptor = new DynamicPortDescriptor(identifier, nameBlock.Value,
                    direction, ToAllowedPortModes(portModesProperty.Value), null, ConnectorImageCustomization.HiddenConnector);
                var newPorts = CreateDesignTimePorts(new IPortDescriptor[] { descriptor });
                ((DynamicDesignTimeDataPort)newPorts[0]).CurrentDataType = premadeDataPort.CurrentDataType;
                try
                {
                    AddPorts(newPorts);
                }
                catch (InvalidOperationException)
                {
                    // If the same block model is used to render both the preview and the design time
                    // representation, a block template will be added twice for preview rendering.
                    // This is in intended way of making the preview control work in newer showfiles.
                    // In merged showfiles, block template blocks are loaded once for both design time and preview.
                    // Therefore, the call to AddPorts will throw an exception because the there is no remapping 
                    // of block template design time block ids to preview block ids. This is acceptable due to 
                    // the way merged shows behave on the CF.
                }
                portHistory = new PortHelper
                { 
                    Descriptor = newPorts[0], Port = premadeDataPort, PossiblePortModesProperty = portModesProperty
                };
                _portMap.Add(block.Id, portHistory);
            }
            else
            {
                portHistory.Port = premadeDataPort;
                portHistory.PossiblePortModesProperty = portModesProperty;

                var ports = new[] { portHistory.Descriptor };

                // For an out-port with signal flags, only the first flag in the list is saved in
                // persisted form before RemovePorts. It is then loaded again and linked to the
                // port before the port is added back.
                PersistentWorkflowSignalFlag originalSignalFlag = null;

                // preserve the signal flag if port is an output port
                if (portHistory.Descriptor.Direction == PortDirection.Out &&
                    portHistory.Descriptor.SignalFlags.Count > 0)
                {
                    originalSignalFlag = PersistentModelWriter.SavePersistentSignalFlag(
                        portHistory.Descriptor.Owner.Owner
                            .GetSignalFlag(portHistory.Descriptor.SignalFlags[0]));
                }

                RemovePorts(ports);

                try
                {
                    if (originalSignalFlag != null)
                    {
                        // The flag is loaded with the port array as its port list, and the port
                        // and the flag are then linked in both directions.
                        var signalFlag = PersistentModelReader.LoadPersistentSignalFlag(
                                             portHistory.Descriptor.Owner.Owner,
                                             originalSignalFlag,
                                             ports);

                        signalFlag.AddPort(portHistory.Descriptor);
                        portHistory.Descriptor.AddSignalFlag(signalFlag.Id);
                    }

                    AddPorts(ports);
                }
                catch (InvalidOperationException)
                {
                    // If the same block model is used to render both the preview and the design time
                    // representation, a block template will be added twice for preview rendering.
                    // This is in intended way of making the preview control work in newer showfiles.
                    // In merged showfiles, block template blocks are loaded once for both design time and preview.
                    // Therefore, the call to AddPorts will throw an exception because the there is no remapping 
                    // of block template design time block ids to preview block ids. This is acceptable due to 
                    // the way merged shows behave on the CF.
                }
            }

            // Attached after both branches; RemovedPropertyPort detaches them before any rebuild.
            nameBlock.PropertyChanged += SyncDisplayNames;
            premadeDataPort.DataTypeChanged += SyncDataTypes;
            portModesProperty.PropertyChanged += SyncPortMode;
        }


        /// <summary>
        /// Mirrors an inner event port with the opposite direction: an inner event-in port becomes
        /// an event-out port on the template, and any other becomes an event-in port. With an
        /// existing helper, the port is only relinked, removed and added back.
        /// </summary>
        private void AddEventPort(
            IDesignTimeBlock block,
            IPortDescriptor premadePortDescriptor,
            StringBlockPropertyDescriptor nameProperty)
        {
            var nameBlock = (StringBlockProperty)block.GetProperty(nameProperty);
            var premadeEventPort = block.GetPort(premadePortDescriptor);
            if (!_portMap.TryGetValue(block.Id, out var portHistory))
            {
                IPortDescriptor descriptor;
                if (premadeEventPort is IDesignTimeEventInPort)
                {
                    descriptor = new EventOutPortDescriptor(
                        GetPortId(block.Id.ToString(), premadeEventPort.Identifier),
                        nameBlock.Value, null);
                }
                else
                {
                    descriptor = new EventInPortDescriptor(
                        GetPortId(block.Id.ToString(), premadeEventPort.Identifier),
                        nameBlock.Value, null);
                }

                var ports = CreateDesignTimePorts(new[] { descriptor });
                AddPorts(ports);
                portHistory = new PortHelper
                              {
                                  Descriptor = ports[0], Port = premadeEventPort
                              };

                _portMap.Add(block.Id, portHistory);
            }
            else
            {
                portHistory.Port = premadeEventPort;

                var ports = new IDesignTimePort[] {portHistory.Descriptor};
                RemovePorts(ports);
                AddPorts(ports);
            }

            nameBlock.PropertyChanged += SyncDisplayNames;
        }


        /// <summary>
        /// Mirrors an inner input block as an interchangeable input. A new input gets a dynamic
        /// in-port and a bool property under the same B:P identifier, starts as port content and
        /// takes the inner data type and name. An existing input is renamed, relinked, then removed
        /// and re-added. CurrentContentChanged is attached so a switch to property content can take
        /// the IsDefault value.
        /// </summary>
        private void AddPremadeInputPort(IDesignTimeBlock premadeBlock)
        {
            var dataPort = (IDesignTimeDataPort) premadeBlock.GetPort(TemplateInput.Data);
            var inputName = (StringBlockProperty) 
                premadeBlock.GetProperty(TemplateInput.Name);
            var portModesEnum = (EnumBlockProperty<PossiblePortModes>)
                premadeBlock.GetProperty(TemplateInput.PortModes);
            if (!_interchangeableInputMap.TryGetValue(premadeBlock.Id, out var inputHistory))
            {
                var inputId = GetPortId(premadeBlock.Id.ToString(), dataPort.Identifier);
                var dynamicPortDescriptor = new DynamicPortDescriptor(
                    inputId,
                    inputName.Value,
                    PortDirection.In,
                    ToAllowedPortModes(portModesEnum.Value),
                    null,
                    ConnectorImageCustomization.HiddenConnector);

                var boolPropertyDescriptor = new BoolBlockPropertyDescriptor(inputId,
                    inputName.Value + TemplateBlockEditorViewModel.InputPropertyPostfix, false,
                    WorkflowPropertyAccess.DesignTimeRuntimeReadable, TemplateBlockEditorViewModel.InterchangeableInputCategory, null,
                    ConnectorImageCustomization.HiddenConnector);

                var interchangableDescriptor = new InterchangeableInputDescriptor(
                    dynamicPortDescriptor,
                    boolPropertyDescriptor,
                    InterchangeableInputType.Port);

                var interchangableInputs = CreateDesignTimeInterchangableInputs(new[] { interchangableDescriptor });
                ((IDesignTimeDataPort)interchangableInputs[0].CurrentContent).CurrentDataType = dataPort.CurrentDataType;
                ((IDesignTimeDataPort)interchangableInputs[0].CurrentContent)
                    .DisplayName = inputName.Value;

                AddInterchangeableInputs(interchangableInputs);

                inputHistory = new InterchangeableInputHelper
                {
                    Descriptor = interchangableInputs[0],
                    DataPort = dataPort,
                    PossiblePortModesProperty = portModesEnum,
                };
                _interchangeableInputMap.Add(premadeBlock.Id, inputHistory);
            }
            else
            {
                inputHistory.Descriptor.CurrentContent.DisplayName = inputName.Value;
                inputHistory.DataPort = dataPort;
                inputHistory.PossiblePortModesProperty = portModesEnum;

                var descriptor = new[] { inputHistory.Descriptor };

                RemoveInterchangeableInputs(descriptor);
                AddInterchangeableInputs(descriptor);
            }

            inputHistory.Descriptor.CurrentContentChanged += InputDescriptorChanged;

            inputName.PropertyChanged += SyncDisplayNames;
            dataPort.DataTypeChanged += SyncDataTypes;
            portModesEnum.PropertyChanged += SyncPortMode;
        }


        /// <summary>
        /// Mirrors an inner input block as a block property whose type comes from the inner port's
        /// current data type through SimpleProperty. The label set afterwards is the plain Name
        /// value, replacing the postfixed one given to the descriptor. PremadeDataTypeChanged
        /// carries type changes from the property back to the inner port, and SyncDataTypes carries
        /// them the other way. With an existing helper, only the inner port reference is refreshed.
        /// </summary>
        private void AddPremadeInputProperty(IDesignTimeBlock premadeBlock)
        {
            var dataPort = (IDesignTimeDataPort)
                premadeBlock.GetPort(TemplateInput.Data);
            var inputName = (StringBlockProperty)
                premadeBlock.GetProperty(TemplateInput.Name);

            if (!_propertyMap.TryGetValue(premadeBlock.Id, out var portHistory))
            {
                var propertyId = GetPortId(premadeBlock.Id.ToString(), dataPort.Identifier);
                BlockPropertyDescriptor propertyDescriptor = new BoolBlockPropertyDescriptor(propertyId,
                    inputName.Value + TemplateBlockEditorViewModel.InputPropertyPostfix, false,
                    WorkflowPropertyAccess.DesignTimeRuntimeReadable, TemplateBlockEditorViewModel.InterchangeableInputCategory, null,
                    ConnectorImageCustomization.HiddenConnector);
                // The cast requires the inner port's current data type to be a BlockDataType.
                var newProperty = ((BlockDataType)dataPort.CurrentDataType).SimpleProperty(
                    propertyDescriptor).CreateDesignTimeInstance(this);
                newProperty.DisplayName = inputName.Value;

                AddProperties(new List<IDesignTimeBlockProperty> { newProperty });
                portHistory = new PropertyHelper
                              {
                                  Descriptor = newProperty, DataPort = dataPort
                              };

                newProperty.DataTypeChanged += PremadeDataTypeChanged;
                _propertyMap.Add(premadeBlock.Id, portHistory);
            }
            else
            {
                portHistory.DataPort = dataPort;
            }

            inputName.PropertyChanged += SyncDisplayNames;
            dataPort.DataTypeChanged += SyncDataTypes;
        }


        /// <summary>
        /// Surfaces an inner block's display-name property on the template, labelled with the
        /// block's display name plus Resources.Singular. BlockDisplayNameChanged keeps the label in
        /// step, and DisplayNameProperty_OnPropertyChanging guards changes. Blocks without that
        /// property are left alone.
        /// </summary>
        private void AddDisplayNameProperty(IDesignTimeBlock block)
        {
            var displayNameProperty = block.GetProperty(BlockDescriptors.DisplayNamePair);

            if (displayNameProperty == null)
            {
                return;
            }

            AddProperties(new List<IDesignTimeBlockProperty> { displayNameProperty });
            displayNameProperty.PropertyChanging += DisplayNameProperty_OnPropertyChanging;
            displayNameProperty.DisplayName = block.DisplayName + Resources.Singular;
            block.DisplayNameChanged += BlockDisplayNameChanged;

            // Add throws if the same block is surfaced twice.
            _displayNamePropertyMap.Add(block, displayNameProperty);
        }


        /// <summary>
        /// Undoes AddDisplayNameProperty; does nothing when the block has no display-name property.
        /// </summary>
        private void RemoveDisplayNameProperty(IDesignTimeBlock block)
        {
            var displayNameProperty = block.GetProperty(BlockDescriptors.DisplayNamePair);
            if (displayNameProperty == null)
            {
                return;
            }

            RemoveProperties(new List<IDesignTimeBlockProperty> { displayNameProperty });
            displayNameProperty.PropertyChanging -= DisplayNameProperty_OnPropertyChanging;
            block.DisplayNameChanged -= BlockDisplayNameChanged;

            _displayNamePropertyMap.Remove(block);
        }


        /// <summary>
        /// Rebuilds one inner block's member while keeping its connections, as port modes change.
        /// It saves the far end and signal flag id of each connection, runs RemovedPropertyPort and
        /// AddPropertyPort, then finds the new member by the same identifier and connects it again.
        /// Blocks found in neither the port map nor the interchangeable-input map are skipped, so
        /// property members aren't rebuilt here.
        /// </summary>
        private void UpdatePremadeBlock(IDesignTimeBlock block)
        {
            PortHelper portHistory;
            InterchangeableInputHelper inputHistory = null;
            // If the port map holds the block, the input map isn't consulted and inputHistory
            // stays null.
            if (!_portMap.TryGetValue(block.Id, out portHistory) &&
                !_interchangeableInputMap.TryGetValue(block.Id, out inputHistory))
            {
                return;
            }

            var ports = new List<Tuple<IDesignTimePort, Guid>>();

            if (block is TemplateInputBlock)
            {
                string connectionPortId = null;
                if (portHistory != null)
                {
                    // It's a port block.
                    connectionPortId = portHistory.Descriptor.Identifier;
                    for (var i = 0; i < portHistory.Descriptor.Connections.Count; ++i)
                    {
                        var conn = portHistory.Descriptor.Connections[i];
                        // For a mirrored in-port the far end of each connection is its OutPort;
                        // the output branch below saves InPort instead.
                        ports.Add(new Tuple<IDesignTimePort, Guid>(conn.OutPort, conn.SignalFlagId));
                    }
                }
                else if (inputHistory != null &&
                         inputHistory.Descriptor.CurrentContentType == InterchangeableInputType.Port)
                {
                    var input = (IDesignTimePort)inputHistory.Descriptor.CurrentContent;
                    connectionPortId = input.Identifier;
                    for (var i = 0; i < input.Connections.Count; ++i)
                    {
                        var conn = input.Connections[i];
                        ports.Add(new Tuple<IDesignTimePort, Guid>(conn.OutPort, conn.SignalFlagId));
                    }
                }

                RemovedPropertyPort(block, TemplateInput.Name, TemplateInput.PortType);

                AddPropertyPort(block, PortDirection.In, TemplateInput.Data,
                    TemplateInput.Event, TemplateInput.Name, TemplateInput.PortType, 
                    TemplateInput.PortModes);

                // The new member gets the same identifier, built from the same block id and inner
                // port id, so GetPort finds it. Example: a port B:P with two connections is
                // rebuilt with new modes, and both connections are made again with their signal
                // flag ids.
                if (portHistory != null && !string.IsNullOrEmpty(connectionPortId))
                {
                    portHistory.Descriptor = GetPort(connectionPortId);
                    for (var i = 0; i < ports.Count; ++i)
                    {
                        portHistory.Descriptor.Connect(ports[i].Item1, ports[i].Item2);
                    }
                }
                else if (inputHistory != null &&
                         inputHistory.Descriptor.CurrentContentType == InterchangeableInputType.Port)
                {
                    // Interchangeable inputs are reconnected only for port content, the only
                    // content whose connections were saved above.
                    inputHistory.Descriptor = GetInput(connectionPortId);
                    var input = (IDesignTimePort)inputHistory.Descriptor.CurrentContent;
                    for (var i = 0; i < ports.Count; ++i)
                    {
                        input.Connect(ports[i].Item1, ports[i].Item2);
                    }
                }
            }
            else
            {
                string connectionPortId = null;
                if (portHistory != null)
                {
                    connectionPortId = portHistory.Descriptor.Identifier;
                    for (var i = 0; i < portHistory.Descriptor.Connections.Count; ++i)
                    {
                        var conn = portHistory.Descriptor.Connections[i];
                        ports.Add(new Tuple<IDesignTimePort, Guid>(conn.InPort, conn.SignalFlagId));
                    }
                }

                RemovedPropertyPort(block, TemplateOutput.Name, TemplateOutput.PortType);

                AddPropertyPort(block, PortDirection.Out, TemplateOutput.Data,
                    TemplateOutput.Event, TemplateOutput.Name, TemplateOutput.PortType, 
                    TemplateOutput.PortModes);

                if (portHistory != null && !string.IsNullOrEmpty(connectionPortId))
                {
                    portHistory.Descriptor = GetPort(connectionPortId);
                    for (var i = 0; i < ports.Count; ++i)
                    {
                        portHistory.Descriptor.Connect(ports[i].Item1, ports[i].Item2);
                    }
                }
            }
        }

        ////
        //// Model Changed Events
        ////

        private void PreModelChanged()
        {
            // Removes the mirrored member of every inner input and output block, then empties both
            // name sets. The owning blocks are collected first, because RemovedPropertyPort
            // removes map entries and a dictionary can't change while it is enumerated. Helpers
            // without an inner port reference are skipped, and surfaced display-name properties
            // stay in place.
            var blocks = new List<IDesignTimeBlock>();

            foreach (var helper in _portMap.Values)
            {
                if (helper.Port == null)
                {
                    continue;
                }

                blocks.Add(helper.Port.Owner);
            }

            foreach (var helper in _interchangeableInputMap.Values)
            {
                if (helper.DataPort == null)
                {
                    continue;
                }

                blocks.Add(helper.DataPort.Owner);
            }

            foreach (var helper in _propertyMap.Values)
            {
                if (helper.DataPort == null)
                {
                    continue;
                }

                blocks.Add(helper.DataPort.Owner);
            }

            for (var i = 0; i < blocks.Count; ++i)
            {
                var block = blocks[i];
                if (block.Type == TemplateInput.Type)
                {
                    RemovedPropertyPort(
                        block, 
                        TemplateInput.Name, 
                        TemplateInput.PortType);
                }
                else if (block.Type == TemplateOutput.Type)
                {
                    RemovedPropertyPort(
                        block, 
                        TemplateOutput.Name,
                        TemplateOutput.PortType);
                }
            }

            // Both sets start empty again, so a later OnParentModelLoaded or AddBlock can reserve
            // names afresh.
            _templateInputNames.Clear();
            _templateOutputNames.Clear();
        }


        /// <summary>
        /// Keeps the mirror in step with the owner's block list, and a Clear action tears
        /// everything down. Otherwise removed blocks are handled before added ones, so a name
        /// released by a removed block is free again before any block in the same change is added.
        /// </summary>
        private void OwnerOnBlocksChanged(
            object sender,
            ListChangedEventArgs<IDesignTimeBlock> e)
        {
            if (e.Action == ListAction.Clear)
            {
                PreModelChanged();
                return;
            }

            if (e.OldItems != null)
            {
                for (var i = 0; i < e.OldItems.Count; ++i)
                {
                    var block = e.OldItems[i];
                    // Only this template's inner blocks are handled; the template itself and
                    // blocks on other tabs are ignored.
                    if (block == this || block.ShowTab != Id)
                    {
                        continue;
                    }

                    if (block.Type == TemplateInput.Type)
                    {
                        // The rename guard is detached here because RemovedPropertyPort doesn't
                        // detach it.
                        block.GetProperty(TemplateInput.Name).PropertyChanging -=
                            InputNameProperty_OnPropertyChanging;

                        RemovedPropertyPort(
                            block,
                            TemplateInput.Name,
                            TemplateInput.PortType);
                    }
                    else if (block.Type == TemplateOutput.Type)
                    {
                        block.GetProperty(TemplateOutput.Name).PropertyChanging -=
                            OutputNameProperty_OnPropertyChanging;
                        RemovedPropertyPort(
                            block,
                            TemplateOutput.Name,
                            TemplateOutput.PortType);
                    }
                    else if (Owner.BlockDictionary[block.Type].CreatesInstanceBasedBlocks)
                    {
                        RemoveDisplayNameProperty(block);
                    }
                }
            }

            if (e.NewItems != null)
            {
                for (var i = 0; i < e.NewItems.Count; ++i)
                {
                    AddBlock(e.NewItems[i]);
                }
            }
        }


        /// <summary>
        /// Rebuilds an inner input block's member when its InputType changes. For example, a switch
        /// from Port to Property removes the mirrored port and adds a property of the inner data
        /// type.
        /// </summary>
        private void InputTypeChanged(
            object sender,
            DesignTimeBlockPropertyEventArgs e)
        {
            var block = (TemplateInputBlock)e.Property.Owner;
            RemovedPropertyPort(
                block, 
                TemplateInput.Name, 
                TemplateInput.PortType);

            AddPropertyPort(
                block, 
                PortDirection.In, 
                TemplateInput.Data,
                TemplateInput.Event, 
                TemplateInput.Name, 
                TemplateInput.PortType,
                TemplateInput.PortModes);
        }


        /// <summary>
        /// When an interchangeable input switches to property content, seeds the new property with
        /// the inner input block's IsDefault value. Nothing happens while loading, for port
        /// content, for an identifier that doesn't give a mapped block id, or when the inner block
        /// has no IsDefault property.
        /// </summary>
        private void InputDescriptorChanged(
            object sender,
            ValueChangedEventArgs<IInterchangeableInputContent> e)
        {
            if (Owner.IsModelLoading)
            {
                return;
            }

            var newProperty = e.NewValue as IDesignTimeBlockProperty;
            if (newProperty == null)
            {
                return;
            }

            var guid = GetPropertyBlockId(newProperty.Identifier);
            // Guid.Empty marks an identifier without a parsable block id part.
            if (guid == Guid.Empty || !_interchangeableInputMap.TryGetValue(guid, out var inputHistory))
            {
                return;
            }

            var defaultProperty = inputHistory.DataPort.Owner.FindPropertyByIdentifier(
                TemplateInputBlock.IsDefaultIdentifier);
            if (defaultProperty == null)
            {
                return;
            }

            newProperty.Value = defaultProperty.Value;
        }


        /// <summary>
        /// Copies a new Name value of an inner block to its mirrored member. The sender is the
        /// inner Name property, whose owner id is the map key, and the maps are tried in the order
        /// port, property, interchangeable input.
        /// </summary>
        private void SyncDisplayNames(
            object sender, 
            DesignTimeBlockPropertyEventArgs e)
        {
            var ownerId = ((IDesignTimeBlockProperty)sender).Owner.Id;

            if (_portMap.TryGetValue(ownerId, out var portHistory))
            {
                portHistory.Descriptor.DisplayName = (string)e.Property.Value;
                return;
            }

            if (_propertyMap.TryGetValue(ownerId, out var propertyHistory))
            {
                propertyHistory.Descriptor.DisplayName = (string)e.Property.Value;
                return;
            }

            if (_interchangeableInputMap.TryGetValue(ownerId, out var inputHistory))
            {
                inputHistory.Descriptor.CurrentContent.DisplayName = (string)e.Property.Value;
            }
        }


        /// <summary>
        /// Forwards a data type change of an inner data port to its mirrored member. For an
        /// interchangeable input, the type goes to whichever content is current.
        /// </summary>
        private void SyncDataTypes(
            object sender,
            ValueChangedEventArgs<IBlockDataType> e)
        {
            var port = (IDesignTimePort)sender;
            if (_portMap.TryGetValue(port.Owner.Id, out var portHistory))
            {
                ((DynamicDesignTimeDataPort)portHistory.Descriptor).CurrentDataType = e.NewValue;
            }
            else
            {
                if (_propertyMap.TryGetValue(port.Owner.Id, out var propertyHistory))
                {
                    propertyHistory.Descriptor.CurrentDataType = e.NewValue;
                } 
                else
                {
                    if (_interchangeableInputMap.TryGetValue(port.Owner.Id, out var inputHistory))
                    {
                        // Interchangeable input content is either a port or a property, and each
                        // exposes its own CurrentDataType.
                        if (inputHistory.Descriptor.CurrentContentType ==
                            InterchangeableInputType.Port)
                        {
                            ((IDesignTimeDataPort)inputHistory.Descriptor.CurrentContent)
                                .CurrentDataType = e.NewValue;
                        }
                        else
                        {
                            ((IDesignTimeBlockProperty)inputHistory.Descriptor.CurrentContent)
                                .CurrentDataType = e.NewValue;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Forwards a data type change of a mirrored property back to the inner data port, the
        /// reverse of SyncDataTypes. The inner block id is parsed from the property's B:P
        /// identifier.
        /// </summary>
        private void PremadeDataTypeChanged(
            object sender,
            ValueChangedEventArgs<IBlockDataType> e)
        {
            if (_propertyMap.TryGetValue(
                    GetPropertyBlockId(((IDesignTimeBlockProperty)sender).Identifier),
                    out var history))
            {
                ((DynamicDesignTimeDataPort)history.DataPort).CurrentDataType = e.NewValue;
            }
        }


        /// <summary>
        /// Rebuilds an inner input or output block's member after its PortType changes, for example
        /// turning a mirrored data port into an event port. An owner that isn't a
        /// TemplateInputBlock is cast to TemplateOutputBlock.
        /// </summary>
        private void SwitchPortType(
            object sender,
            DesignTimeBlockPropertyEventArgs e)
        {
            var inputBlock = e.Property.Owner as TemplateInputBlock;
            if (inputBlock != null)
            {
                RemovedPropertyPort(
                    inputBlock, 
                    TemplateInput.Name, 
                    TemplateInput.PortType);

                AddPropertyPort(
                    inputBlock, 
                    PortDirection.In, 
                    TemplateInput.Data,
                    TemplateInput.Event, 
                    TemplateInput.Name, 
                    TemplateInput.PortType,
                    TemplateInput.PortModes);
                return;
            }

            var outputBlock = (TemplateOutputBlock)e.Property.Owner;
            RemovedPropertyPort(
                outputBlock, 
                TemplateOutput.Name, 
                TemplateOutput.PortType);

            AddPropertyPort(
                outputBlock, 
                PortDirection.Out, 
                TemplateOutput.Data,
                TemplateOutput.Event, 
                TemplateOutput.Name, 
                TemplateOutput.PortType,
                TemplateOutput.PortModes);
        }


        /// <summary>
        /// A change of an inner block's port modes rebuilds its member with the new allowed modes
        /// and restores its connections.
        /// </summary>
        private void SyncPortMode(
            object sender,
            DesignTimeBlockPropertyEventArgs e)
        {
            UpdatePremadeBlock(e.Property.Owner);
        }


        /// <summary>
        /// Keeps a surfaced display-name property labelled after its block's current display name.
        /// </summary>
        private void BlockDisplayNameChanged(object sender, ValueChangedEventArgs<string> e)
        {
            if (sender is IDesignTimeBlock block &&
                _displayNamePropertyMap.TryGetValue(block, out var property))
            {
                property.DisplayName = block.DisplayName + Resources.Singular;
            }
        }


        /// <summary>
        /// Vetoes a change of a surfaced display-name property only when this template block's
        /// ShowTab is Guid.Empty and the new value is a non-empty Guid. In that case it warns
        /// through _notifier and throws InvalidOperationException; every other change passes.
        /// </summary>
        private void DisplayNameProperty_OnPropertyChanging(
            object sender,
            DesignTimeBlockPropertyChangingEventArgs e)
        {
            if (ShowTab != Guid.Empty || !(e.NewValue is Guid) ||
                (Guid)e.NewValue == Guid.Empty)
            {
                return;
            }

            var error = Resources.InvalidOperationExceptionMustSetGuidOfReferencedBlock;

            _notifier.Warn(error);
            throw new InvalidOperationException(error);
        }


        /// <summary>
        /// Keeps output names unique. If SuggestName returns anything other than the requested
        /// name, that name is taken: the suggestion is released, an error goes through _notifier
        /// and ArgumentException is thrown. Otherwise the old name is released from the set.
        /// </summary>
        private void OutputNameProperty_OnPropertyChanging(
            object sender,
            DesignTimeBlockPropertyChangingEventArgs e)
        {
            var newValue = (string)e.NewValue;
            var newDisplayName = _templateOutputNames.SuggestName(newValue, false);

            if (newValue != newDisplayName)
            {
                _templateOutputNames.ReleaseName(newDisplayName);

                var error = Resources.ArgumentExceptionNotUniqueTBOutputDisplayName;

                _notifier.Error(error);
                throw new ArgumentException(error);
            }

            _templateOutputNames.ReleaseName((string)e.OldValue);
        }


        /// <summary>
        /// Applies the same uniqueness rule to input names, with the input name set and its own
        /// error message.
        /// </summary>
        private void InputNameProperty_OnPropertyChanging(
            object sender,
            DesignTimeBlockPropertyChangingEventArgs e)
        {
            var newValue = (string)e.NewValue;
            var newDisplayName = _templateInputNames.SuggestName(newValue, false);

            if (newValue != newDisplayName)
            {
                _templateInputNames.ReleaseName(newDisplayName);

                var error = Resources.ArgumentExceptionNotUniqueTBInputDisplayName;

                _notifier.Error(error);
                throw new ArgumentException(error);
            }

            _templateInputNames.ReleaseName((string)e.OldValue);
        }


        /// <summary>
        /// For example, block id B and port id P give B:P.
        /// </summary>
        private static string GetPortId(string blockId, string portId)
        {
            return blockId + IdentifierSeparator + portId;
        }


        /// <summary>
        /// Returns the block id from a B:P identifier, or Guid.Empty when there aren't exactly two
        /// parts or the first part isn't a Guid. For example, B:P gives B, while Data and B:P:Q
        /// both give Guid.Empty.
        /// </summary>
        private static Guid GetPropertyBlockId(string identifier)
        {
            var id = Guid.Empty;
            var parts = identifier.Split(IdentifierSeparator);
            if (parts.Length == 2)
            {
                Guid.TryParse(parts[0], out id);
            }

            return id;
        }


        /// <summary>
        /// Maps the inner block's PossiblePortModes choice to the matching AllowedPortModes value
        /// one to one; any other value throws ArgumentOutOfRangeException.
        /// </summary>
        private static AllowedPortModes ToAllowedPortModes(PossiblePortModes modes)
        {
            switch (modes)
            {
                case PossiblePortModes.Active:
                    return AllowedPortModes.Active;

                case PossiblePortModes.Passive:
                    return AllowedPortModes.Passive;

                case PossiblePortModes.Both:
                    return AllowedPortModes.Both;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }


        /// <summary>
        /// Links a plain port member to its inner block. Descriptor is the port on this template,
        /// Port is the inner data or event port, and PossiblePortModesProperty is the inner modes
        /// property, set only for data ports.
        /// </summary>
        private class PortHelper
        {
            public IDesignTimePort Descriptor;
            public IDesignTimePort Port;
            public IDesignTimeBlockProperty PossiblePortModesProperty;
        }


        /// <summary>
        /// Holds the same link for interchangeable inputs; DataPort is the inner data port, whose
        /// Owner is the inner block.
        /// </summary>
        private class InterchangeableInputHelper
        {
            public IDesignTimeInterchangeableInput Descriptor;
            public IDesignTimePort DataPort;
            public IDesignTimeBlockProperty PossiblePortModesProperty;
        }


        /// <summary>
        /// Holds the same link for property members, which have no port modes.
        /// </summary>
        private class PropertyHelper
        {
            public IDesignTimeBlockProperty Descriptor;
            public IDesignTimePort DataPort;
        }
    }
}
