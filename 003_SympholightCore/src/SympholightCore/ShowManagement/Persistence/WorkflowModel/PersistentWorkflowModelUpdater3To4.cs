/*
 * Upgrades a saved workflow model from version 3 to version 4 in place. UpdateModel sets the new
 * version and hands the model to TransformBlocks, which walks every block in five stages. First
 * come block-specific fixes. Then data-port types are made explicit and some ports renamed. Next,
 * property values and types and then interchangeable inputs are converted, and a second set of
 * block-specific fixes runs last. Port renames are collected in a map keyed by block id and old
 * port identifier, and UpdateModel then applies that map to every connection endpoint. The script
 * transforms also add, remove and rewire blocks and connections, and they look in the content
 * model found among allModels to check that a referenced script exists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;

// ReSharper disable TooManyChainedReferences

namespace SympholightCore.ShowManagement.Persistence.WorkflowModel
{
    /// <summary>
    /// Holds no state; all work is done by static helpers on the model passed in, so one instance
    /// can serve any number of models.
    /// </summary>
    public sealed class PersistentWorkflowModelUpdater3To4 : IPersistentModelUpdater
    {
        #region Constructors

        public PersistentWorkflowModelUpdater3To4()
        { }

        #endregion

        #region IPersistentModelUpdater Members

        /// <summary>
        /// Lets the caller pair this updater with workflow models; UpdateModel still checks the
        /// runtime type itself.
        /// </summary>
        public Type GetPersistentModelType()
        {
            return typeof(PersistentWorkflowModel);
        }

        /// <summary>
        /// Only version 3 is accepted; a new read-only list is built on each call, so callers
        /// cannot alter what later calls return.
        /// </summary>
        public ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            return new List<int>
                   {
                       3
                   }.AsReadOnly();
        }

        /// <summary>
        /// Changes previousModel and returns that same instance. Anything that is not a version 3
        /// workflow model comes back untouched, so a second call on an already upgraded model sees
        /// version 4 and does nothing.
        /// </summary>
        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            if (!(previousModel is PersistentWorkflowModel persistentModel) ||
                previousModel.Version != 3)
            {
                return previousModel;
            }

            // The version is set before any block is touched, so if a transform throws partway the
            // model is already marked 4 while only partly converted.
            persistentModel.Version = 4;

            // Must run before the connection loop below: it renames ports and may add or remove
            // connections, and every connection present afterwards, added ones included, gets its
            // endpoints remapped.
            var portNameChanges = TransformBlocks(persistentModel, allModels);

            // Each connection end is looked up by its block id and old port identifier. For
            // example, a data input port on a converter whose explicit type is Double is renamed
            // to DoublePortIn's identifier, so a connection into that block under the old name now
            // uses the new one. Ends with no entry keep their identifier.
            for (var i = 0; i < persistentModel.Connections.Count; ++i)
            {
                var connection = persistentModel.Connections[i];

                // Tuple equality compares the items by value, so a freshly built key matches the
                // one stored in TransformBlocks.
                if (portNameChanges.TryGetValue(new Tuple<Guid, string>(connection.InBlockId, connection.InPortIdentifier), out var newInPortId))
                {
                    connection.InPortIdentifier = newInPortId;
                }

                if (portNameChanges.TryGetValue(new Tuple<Guid, string>(connection.OutBlockId, connection.OutPortIdentifier), out var newOutPortId))
                {
                    connection.OutPortIdentifier = newOutPortId;
                }
            }

            return persistentModel;
        }

        #endregion

        /// <summary>
        /// Returns the port rename map. Per block the stage order matters: the post-fixes at the
        /// end may overwrite types set by the generic passes, and logic blocks end with every port
        /// Double. The index loop rereads Blocks.Count on each pass, so a block appended by
        /// TransformScript is visited later in this same loop.
        /// </summary>
        private static Dictionary<Tuple<Guid, string>, string> TransformBlocks(PersistentWorkflowModel workflow, IList<IPersistentModel> allModels)
        {
            var portNameChanges = new Dictionary<Tuple<Guid, string>, string>();
            for (var i = 0; i < workflow.Blocks.Count; ++i)
            {
                var block = workflow.Blocks[i];

                // Runs before the port pass because it reads the raw version 3 port types to
                // decide whether the conversion is custom. The port pass then makes those types
                // explicit and renames the ports from them.
                if (block.Type == ConverterBlock.Type.Identifier)
                {
                    TransformConverterBlock(block);
                }
                else if (block.Type == SympholightCore.Workflow.Blocks.Io.Model.ExpressionBlock.Type.Identifier)
                {
                    TransformExpressionBlock(block);
                }
                else if (block.Type == SympholightCore.Workflow.Blocks.Flight.Model.FlightBlock.Type.Identifier)
                {
                    TransformFlight(block);
                }
                else if (block.Type == SympholightCore.Workflow.Blocks.Io.Model.ChannelTriggerBlock.Type.Identifier)
                {
                    TransformChannelTriggerBlock(block);
                }

                // Only data ports are retyped and renamed; ports of any other class keep their
                // type and identifier.
                for (int j = 0; j < block.Ports.Count; ++j)
                {
                    var port = block.Ports[j];

                    // rename ports
                    if (port.Type == PortClass.DataPort)
                    {
                        // Captured before renaming so the map key holds the identifier that
                        // existing connections still use.
                        var oldPortIdentifier = port.Identifier;
                        // MakePortTypeExplicit always yields one of Int64, Double, Bool, String or
                        // Object, so the rename helpers below always find a matching branch.
                        port.ValueType = MakePortTypeExplicit(port.ValueType);

                        if (block.Type == SympholightCore.Workflow.Blocks.Io.Model.NewChannelBlock.Type.Identifier)
                        {
                            RenameAggregatePorts(port);
                            var oldPortId = new Tuple<Guid, string>(block.Id, oldPortIdentifier);
                            // Dictionary.Add throws if one block has two data ports with the same
                            // identifier. An entry is added even when the name did not change, in
                            // which case it maps to itself.
                            portNameChanges.Add(oldPortId, port.Identifier);
                        }

                        if (block.Type == ConverterBlock.Type.Identifier)
                        {
                            RenameConverterPorts(port);
                            var oldPortId = new Tuple<Guid, string>(block.Id, oldPortIdentifier);
                            // Same bookkeeping as above, for converter ports renamed by direction
                            // and explicit type.
                            portNameChanges.Add(oldPortId, port.Identifier);
                        }
                    }
                }

                for (int j = 0; j < block.Properties.Count; ++j)
                {
                    var property = block.Properties[j];

                    // convert char to long
                    if (property.ValueType == ValueTypes.Char.Name)
                    {
                        // char.Parse needs a string of exactly one character and throws otherwise.
                        // For example, "A" becomes the character with code 65 and is stored as
                        // "65"; the property type becomes Int64 through IsolateType below.
                        var value = char.Parse(property.Value);
                        property.Value = ((long)value).ToString();
                    }
                    // convert old list (implicit string list) to new list
                    else if (property.ValueType == ValueTypes.StringListLegacy.Name)
                    {
                        if (!string.IsNullOrEmpty(property.Value))
                        {
                            // The legacy format kept the list as one semicolon-separated string:
                            // "a;b;c" becomes the three items a, b and c. Split keeps empty items,
                            // so "a;;b" yields three items with an empty middle one.
                            property.Values = new List<string>(property.Value.Split(';'));
                        }
                        else if (property.Values == null)
                        {
                            // An empty or null Value keeps any Values list already present and
                            // only creates an empty list when there is none.
                            property.Values = new List<string>();
                        }

                        // Value is cleared in every legacy case so the list lives only in Values.
                        property.Value = null;
                    }

                    // Applied to every property, converted or not: Char, Byte and Int16 become
                    // Int64, Int32 becomes Double, and other names stay, so generic property types
                    // are not forced to Object as ports are.
                    property.ValueType = IsolateType(property.ValueType);
                }

                // Interchangeable inputs get the same type treatment as ordinary ports and
                // properties, but legacy string lists are not converted and no port here is
                // renamed or added to the map.
                for (int j = 0; j < block.InterchangeableInputs.Count; ++j)
                {
                    var inter = block.InterchangeableInputs[j];

                    if (inter.Type == InterchangeableInputType.Port)
                    {
                        inter.Port.ValueType = MakePortTypeExplicit(inter.Port.ValueType);
                    }
                    else
                    {
                        // Same char-to-long conversion as for block properties, with the same
                        // one-character requirement for char.Parse.
                        if (inter.Property.ValueType == ValueTypes.Char.Name)
                        {
                            var value = char.Parse(inter.Property.Value);
                            inter.Property.Value = ((long)value).ToString();
                        }

                        inter.Property.ValueType = IsolateType(inter.Property.ValueType);
                    }
                }

                // These post-fixes run after the generic passes, so they see explicit types and
                // renamed data ports. TransformLogicBlock then overwrites every port and
                // interchangeable input with Double regardless of the earlier result.
                if (block.Type == SympholightCore.Workflow.Blocks.Flight.Model.TacticalFlightLevelContainerBlock.Type.Identifier ||
                    block.Type == SympholightCore.Workflow.Blocks.Flight.Model.TacticalFlightMessageHandlerBlock.Type.Identifier ||
                    block.Type == SympholightCore.Workflow.Blocks.Flight.Model.TacticalFlightSerialInputBlock.Type.Identifier)
                {
                    TransformLogicBlock(block);
                }
                else if (block.Type == SympholightCore.Workflow.Blocks.Io.Model.NewCueChannelBlock.Type.Identifier)
                {
                    TransformNewCueChannel(block);
                }
                else if (block.Type == SympholightCore.Workflow.Blocks.Io.Model.NewChannelBlock.Type.Identifier)
                {
                    // Runs after RenameAggregatePorts, so the block's data ports already carry
                    // their typed identifiers when TransformNewChannelBlock searches them.
                    TransformNewChannelBlock(block);
                }
                else if (block.Type == SympholightCore.Workflow.Blocks.Io.Model.ScriptedBlock.Type.Identifier)
                {
                    // The two script transforms change workflow.Blocks and workflow.Connections as
                    // well as this block.
                    TransformScript(workflow, block, allModels);
                }
                else if (block.Type == SympholightCore.Workflow.Blocks.Io.Model.ScriptedChannelBlock.Type.Identifier)
                {
                    TransformScriptedChannelBlock(workflow, block, allModels);
                }
            }

            return portNameChanges;
        }

        /// <summary>
        /// Removes converter chains on a scripted channel block's ConfigurationIn port after
        /// TryGetTransientPort has retyped that port to Double. Each String-to-Double converter fed
        /// by the port is deleted, and every port it fed is wired straight to the transient port
        /// instead.
        /// </summary>
        private static void TransformScriptedChannelBlock(PersistentWorkflowModel workflow, PersistentWorkflowBlock config, IList<IPersistentModel> allModels)
        {
            PersistentWorkflowPort transientPort = null;

            // transientPort stays null unless the block uses dynamic configuration with a script
            // that exists in the content model.
            TryGetTransientPort(SympholightCore.Workflow.Blocks.Io.Properties.Constants.ConfigurationIn, config, allModels, ref transientPort);

            if (transientPort == null)
            {
                // no transient port to change
                return;
            }

            // remove converters fed by the transient port and connect their targets directly
            var convertersToRemove = new List<PersistentWorkflowBlock>();
            // Collected here and applied after the scan, so Connections is not changed while it is
            // being indexed.
            var newConnections = new List<PersistentWorkflowConnection>();

            // Only connections leaving this block's transient port are considered. Each one whose
            // target is a converter with a String input and a Double output marks that converter
            // for removal.
            for (var i = 0; i < workflow.Connections.Count; ++i)
            {
                if (workflow.Connections[i].OutBlockId != config.Id ||
                    !workflow.Connections[i].OutPortIdentifier.Equals(transientPort.Identifier))
                {
                    continue;
                }

                // The lambda reads Connections[i] while Find runs inside this iteration, so it
                // sees the current connection.
                var converterBlock = workflow.Blocks.Find(e => e.Id == workflow.Connections[i].InBlockId && e.Type.Equals(ConverterBlock.Type.Identifier));
                if (converterBlock == null)
                {
                    continue;
                }

                // Both ports must match by identifier and type. A converter with any other
                // configuration is left in place together with its connections.
                var inputPort = converterBlock.Ports.Find(IsStringInputPort);
                var outputPort = converterBlock.Ports.Find(IsDoubleOutputPort);
                if (inputPort == null || outputPort == null)
                {
                    continue;
                }

                convertersToRemove.Add(converterBlock);

                // Every connection out of the converter's Double port becomes a direct connection
                // from the transient port to the same target port.
                var conn = workflow.Connections.FindAll(e => e.OutBlockId == converterBlock.Id && e.OutPortIdentifier.Equals(outputPort.Identifier));
                foreach (var connection in conn)
                {
                    var newConnection = new PersistentWorkflowConnection
                    {
                        OutBlockId = config.Id,
                        OutPortIdentifier = transientPort.Identifier,
                        InBlockId = connection.InBlockId,
                        InPortIdentifier = connection.InPortIdentifier,
                    };
                    newConnections.Add(newConnection);
                    // The signal flag belongs to the connection that fed the converter, so that
                    // connection is looked up again here and its flag id copied onto each
                    // replacement. If it has no flag, the replacement gets none.
                    var id = workflow.Connections.Find(e => e.OutBlockId == config.Id && e.OutPortIdentifier.Equals(transientPort.Identifier) && e.InBlockId == converterBlock.Id && e.InPortIdentifier.Equals(inputPort.Identifier));
                    if (id != null && id.SignalFlagIdSpecified)
                    {
                        newConnection.SignalFlagIdSpecified = true;
                        newConnection.SignalFlagId = id.SignalFlagId;
                    }
                }
            }

            foreach (var converterBlock in convertersToRemove)
            {
                // RemoveAll drops every connection touching the converter, including the one from
                // the transient port that fed it.
                workflow.Blocks.Remove(converterBlock);
                workflow.Connections.RemoveAll(e => e.InBlockId == converterBlock.Id || e.OutBlockId == converterBlock.Id);
            }

            // Appended after the removals, so none of the replacements can be deleted by the
            // RemoveAll above.
            workflow.Connections.AddRange(newConnections);
        }

        /// <summary>
        /// Matches a converter input only when it has StringInputPortId as identifier and the
        /// String type.
        /// </summary>
        private static bool IsStringInputPort(PersistentWorkflowPort port)
        {
            return port.Identifier.Equals(SympholightCore.Workflow.Blocks.Io.Properties.Constants.StringInputPortId) &&
                   port.ValueType == ValueTypes.String.Name;
        }

        /// <summary>
        /// Matches a converter output only when it has DoubleOutputPortId as identifier and the
        /// Double type.
        /// </summary>
        private static bool IsDoubleOutputPort(PersistentWorkflowPort port)
        {
            return port.Identifier.Equals(SympholightCore.Workflow.Blocks.Io.Properties.Constants.DoubleOutputPortId) &&
                   port.ValueType == ValueTypes.Double.Name;
        }

        /// <summary>
        /// Puts a new String-to-Double converter in front of a scripted block's dynamic
        /// configuration port after TryGetTransientPort has retyped that port to Double. Every
        /// connection that fed the port now feeds the converter, and the converter feeds the port.
        /// </summary>
        private static void TransformScript(PersistentWorkflowModel workflow, PersistentWorkflowBlock config, IList<IPersistentModel> allModels)
        {
            var transientPort = default(PersistentWorkflowPort);
            TryGetTransientPort(SympholightCore.Workflow.Blocks.Io.Properties.Constants.DynamicConfigurationPortId, config, allModels, ref transientPort);

            if (transientPort != null)
            {
                // insert converter before connections into the transient port

                var newBlockProperties = new List<PersistentWorkflowProperty>
                                         {
                                             new PersistentWorkflowProperty
                                             {
                                                 // The converter declares its input and output types
                                                 // as properties, String in and Double out, matching
                                                 // the two ports built below.
                                                 Identifier = ConverterBlock.InputPortTypes.Identifier,
                                                 Value = ValueTypes.String.Name,
                                                 ValueType = ConverterBlock.InputPortTypes.Type.Name
                                             },
                                             new PersistentWorkflowProperty
                                             {
                                                 Identifier = ConverterBlock.OutputPortTypes.Identifier,
                                                 Value = ValueTypes.Double.Name,
                                                 ValueType = ConverterBlock.OutputPortTypes.Type.Name
                                             }
                                         };
                var newBlockPorts = new List<PersistentWorkflowPort>
                                    {
                                        new PersistentWorkflowPort
                                        {
                                            // Ports[0] is the String input and Ports[1] the Double
                                            // output. The rewiring below refers to them by these
                                            // indexes, so the order must stay.
                                            Identifier = ConverterBlock.StringPortIn.Identifier,
                                            Direction = PortDirection.In,
                                            Type = PortClass.DataPort,
                                            Mode = PortMode.Passive,
                                            ValueType = ConverterBlock.StringPortIn.DataType.Name,
                                        },
                                        new PersistentWorkflowPort
                                        {
                                            Identifier = ConverterBlock.DoublePortOut.Identifier,
                                            Direction = PortDirection.Out,
                                            Type = PortClass.DataPort,
                                            Mode = PortMode.Active,
                                            ValueType = ConverterBlock.DoublePortOut.DataType.Name,
                                        }
                                    };

                // Placed by scaling the scripted block's coordinates: a block at (100, 200) gets
                // the converter at (110, 240). The new Guid cannot match any key already in the
                // port rename map.
                var converterBlock = new PersistentWorkflowBlock
                                     {
                                         Id = Guid.NewGuid(),
                                         DisplayName = ConverterBlock.Type.DisplayName,
                                         Type = ConverterBlock.Type.Identifier,
                                         Ports = newBlockPorts,
                                         Properties = newBlockProperties,
                                         InterchangeableInputs = new List<PersistentWorkflowInterchangeableInput>(),
                                         PosX = config.PosX * 1.1,
                                         PosY = config.PosY * 1.2,
                                         TabView = config.TabView,
                                     };
                // Appended to Blocks, so the outer loop in TransformBlocks also visits this
                // converter later in the same pass.
                workflow.Blocks.Add(converterBlock);
                // Each connection into the transient port is redirected to the converter's String
                // input. It keeps its source end and its signal flag id.
                for (int i = 0; i < workflow.Connections.Count; ++i)
                {
                    if (workflow.Connections[i].InBlockId == config.Id &&
                        workflow.Connections[i].InPortIdentifier.Equals(transientPort.Identifier))
                    {
                        workflow.Connections[i].InBlockId = converterBlock.Id;
                        workflow.Connections[i].InPortIdentifier = converterBlock.Ports[0].Identifier;

                        // move id flag
                        if (workflow.Connections[i].SignalFlagIdSpecified)
                        {
                            if (converterBlock.Ports[0].SignalFlags == null)
                            {
                                converterBlock.Ports[0].SignalFlags = new List<Guid>();
                            }

                            // The flag id moves from the transient port's list to the converter
                            // input's list, so it stays with the port that now receives the
                            // connection.
                            converterBlock.Ports[0].SignalFlags.Add(workflow.Connections[i].SignalFlagId);
                            transientPort.SignalFlags.Remove(workflow.Connections[i].SignalFlagId);
                        }
                    }
                }

                // Added only after the redirect loop; otherwise that loop would match this
                // connection and point it back at the converter itself.
                workflow.Connections.Add(
                    new PersistentWorkflowConnection
                    {
                        OutBlockId = converterBlock.Id,
                        OutPortIdentifier = converterBlock.Ports[1].Identifier,
                        InBlockId = config.Id,
                        InPortIdentifier = transientPort.Identifier
                    });
            }
        }

        /// <summary>
        /// Sets transientPort only when all of these hold: the block has a ScriptId property
        /// holding a Guid, its configuration mode property has the String value
        /// DynamicConfiguration, and the content model lists a Script with that Guid. Otherwise
        /// transientPort stays as the caller passed it. Matching ports and properties are retyped
        /// Double as a side effect.
        /// </summary>
        private static void TryGetTransientPort(string transientPortIdentifier,
                                                PersistentWorkflowBlock config,
                                                IList<IPersistentModel> allModels,
                                                ref PersistentWorkflowPort transientPort)
        {
            PersistentWorkflowProperty scriptIdProperty = null;
            PersistentWorkflowProperty configModeProperty = null;
            // If a property identifier appears more than once, the last occurrence wins.
            for (int i = 0; i < config.Properties.Count; ++i)
            {
                var prop = config.Properties[i];
                if (prop.Identifier == SympholightCore.Workflow.Blocks.Io.Model.ScriptedBlock.ScriptIdProperty.Identifier)
                {
                    scriptIdProperty = prop;
                }
                else if (prop.Identifier == SympholightCore.Workflow.Blocks.Io.Properties.Constants.ConfigurationModeId)
                {
                    configModeProperty = prop;
                }
            }

            if (scriptIdProperty == null ||
                configModeProperty == null ||
                configModeProperty.Value != SympholightCore.Workflow.Blocks.Io.Properties.Constants.DynamicConfiguration ||
                configModeProperty.ValueType != ValueTypes.String.Name)
            {
                // no script property, or dynamic config not used, so do nothing
                return;
            }

            // A value that does not parse as a Guid leaves nothing to look up, so the block is not
            // changed.
            if (!Guid.TryParse(scriptIdProperty.Value, out var scriptId))
            {
                // not a valid script id
                return;
            }

            // The first PersistentContentModel among allModels is the one searched for the script.
            var contentModel = allModels.First(e => e is PersistentContentModel) as PersistentContentModel;
            if (contentModel == null)
            {
                // no content model somehow, so do nothing
                return;
            }

            // Only existence is checked; the script's content is never read.
            var script = contentModel.ContentObjects.Exists(e => e.ID == scriptId
                                                              && e.Type == SympholightCore.Workflow.Blocks.Io.Properties.Constants.Script);
            if (!script)
            {
                // no referenced script, so do nothing
                return;
            }

            // find transient port
            for (int i = 0; i < config.Ports.Count; ++i)
            {
                // Every fixed port with the identifier is retyped Double; if several match, the
                // last one is returned.
                var port = config.Ports[i];
                if (port.Identifier == transientPortIdentifier)
                {
                    transientPort = port;
                    port.ValueType = ValueTypes.Double.Name;
                }
            }

            // Interchangeable inputs are searched after the fixed ports, so a matching
            // interchangeable port replaces any fixed port found above. A matching property is
            // retyped but never returned.
            for (var i = 0; i < config.InterchangeableInputs.Count; ++i)
            {
                var inter = config.InterchangeableInputs[i];
                if (inter.Type == InterchangeableInputType.Port)
                {
                    if (inter.Port.Identifier == transientPortIdentifier)
                    {
                        transientPort = inter.Port;
                        inter.Port.ValueType = ValueTypes.Double.Name;
                    }
                }
                else if (inter.Property.Identifier == transientPortIdentifier)
                {
                    inter.Property.ValueType = ValueTypes.Double.Name;
                }
            }
        }

        /// <summary>
        /// Rebuilds a version 3 converter's settings as explicit InputPortTypes and OutputPortTypes
        /// properties at indexes 0 and 1. Needs at least two ports, with the input at index 0 and
        /// the output at index 1, and at least one property when the input is not Double.
        /// </summary>
        private static void TransformConverterBlock(PersistentWorkflowBlock block)
        {
            var primaryPort = block.Ports[0];
            // The allowed targets are computed from the isolated input type, the same base that
            // inputType below is derived from.
            var conversions = ConverterBlock.CreateForwardConversionList(IsolateType(primaryPort.ValueType));

            var inputType = MakePortTypeExplicit(block.Ports[0].ValueType);
            var outputType = MakePortTypeExplicit(block.Ports[1].ValueType);

            // Identity conversions and listed conversions keep their port types. Example: an Int32
            // input and a Double output both come out as Double, so this counts as identity. Any
            // other pair sets both ports to Object and marks both type properties Typeless.
            var isCustomConversion = false;

            // if not an identity conversion, and not a valid conversion, make custom conversion
            if (!inputType.Equals(outputType, StringComparison.Ordinal) && !conversions.Contains(outputType))
            {
                block.Ports[0].ValueType = ValueTypes.Object.Name;
                block.Ports[1].ValueType = ValueTypes.Object.Name;

                isCustomConversion = true;
            }

            // remove port type if not a generic conversion
            // we now rely on manual mapping
            if (inputType != ValueTypes.Double.Name)
            {
                // Properties[0] is removed for every input type except Double and replaced by the
                // inserted input property. For a Double input the old first property stays and
                // ends up at index 2.
                block.Properties.RemoveAt(0);
            }

            // Need to add in the port configuration explicitly
            var inputProperty = new PersistentWorkflowProperty
                                {
                                    Identifier = ConverterBlock.InputPortTypes.Identifier,
                                    DisplayName = ConverterBlock.InputPortTypes.DisplayName,
                                    ValueType = ValueTypes.String.Name,
                                    Value = isCustomConversion ? ValueTypes.Typeless.Name : IsolateType(block.Ports[0].ValueType)
                                };
            block.Properties.Insert(0, inputProperty);

            var outputProperty = new PersistentWorkflowProperty
                                 {
                                     Identifier = ConverterBlock.OutputPortTypes.Identifier,
                                     DisplayName = ConverterBlock.OutputPortTypes.DisplayName,
                                     ValueType = ValueTypes.String.Name,
                                     Value = isCustomConversion ? ValueTypes.Typeless.Name : IsolateType(block.Ports[1].ValueType)
                                 };
            block.Properties.Insert(1, outputProperty);
        }

        /// <summary>
        /// Every port of a flight block becomes String, whatever its direction or class; the port
        /// pass that follows leaves String unchanged.
        /// </summary>
        private static void TransformFlight(PersistentWorkflowBlock block)
        {
            for (var j = 0; j < block.Ports.Count; ++j)
            {
                block.Ports[j].ValueType = ValueTypes.String.Name;
            }
        }

        /// <summary>
        /// Interchangeable ports and the first port named ValuePort become Object. The later passes
        /// keep Object because MakePortTypeExplicit returns it unchanged.
        /// </summary>
        private static void TransformExpressionBlock(PersistentWorkflowBlock block)
        {
            for (int j = 0; j < block.InterchangeableInputs.Count; ++j)
            {
                var inter = block.InterchangeableInputs[j];

                if (inter.Type == InterchangeableInputType.Port)
                {
                    inter.Port.ValueType = ValueTypes.Object.Name;
                }
            }

            for (var j = 0; j < block.Ports.Count; ++j)
            {
                var port = block.Ports[j];
                if (port.Identifier == SympholightCore.Workflow.Blocks.Io.Model.ExpressionBlock.ValuePort.Identifier)
                {
                    port.ValueType = ValueTypes.Object.Name;
                    break;
                }
            }
        }

        /// <summary>
        /// Every property whose identifier starts with the scene or cue channel prefix is retyped
        /// Channel. This runs after the property pass, so IsolateType does not touch these
        /// properties again.
        /// </summary>
        private static void TransformNewCueChannel(PersistentWorkflowBlock block)
        {
            for (var j = 0; j < block.Properties.Count; ++j)
            {
                var prop = block.Properties[j];
                if (prop.Identifier.StartsWith(SympholightCore.Workflow.Blocks.Io.Properties.Constants.SceneChannelId, StringComparison.Ordinal) ||
                    prop.Identifier.StartsWith(SympholightCore.Workflow.Blocks.Io.Properties.Constants.CueChannelId, StringComparison.Ordinal))
                {
                    prop.ValueType = ValueTypes.Channel.Name;
                }
            }
        }

        /// <summary>
        /// Forces every port and every interchangeable input, port or property, to Double and
        /// overrides the generic passes. Only types change; no value is converted.
        /// </summary>
        private static void TransformLogicBlock(PersistentWorkflowBlock block)
        {
            for (var j = 0; j < block.Ports.Count; ++j)
            {
                var port = block.Ports[j];
                //// we now are more explicit with type checking and handle doubles, so its safe to
                //// upgrade anything that was generic to doubles

                port.ValueType = ValueTypes.Double.Name;
            }

            for (var j = 0; j < block.InterchangeableInputs.Count; ++j)
            {
                var inter = block.InterchangeableInputs[j];

                if (inter.Type == InterchangeableInputType.Port)
                {
                    inter.Port.ValueType = ValueTypes.Double.Name;
                }
                else
                {
                    inter.Property.ValueType = ValueTypes.Double.Name;
                }
            }
        }

        /// <summary>
        /// Chooses the converter port identifier from direction and explicit type. For example, an
        /// input typed Int64 becomes Int64PortIn and an output typed Object becomes ObjectPortOut.
        /// Any direction other than In is treated as output.
        /// </summary>
        private static void RenameConverterPorts(PersistentWorkflowPort port)
        {
            if (port.Direction == PortDirection.In)
            {
                if (port.ValueType == ValueTypes.Double.Name)
                {
                    port.Identifier = ConverterBlock.DoublePortIn.Identifier;
                }
                else if (port.ValueType == ValueTypes.Int64.Name)
                {
                    port.Identifier = ConverterBlock.Int64PortIn.Identifier;
                }
                else if (port.ValueType == ValueTypes.Bool.Name)
                {
                    port.Identifier = ConverterBlock.BoolPortIn.Identifier;
                }
                else if (port.ValueType == ValueTypes.String.Name)
                {
                    port.Identifier = ConverterBlock.StringPortIn.Identifier;
                }
                else if (port.ValueType == ValueTypes.Object.Name)
                {
                    port.Identifier = ConverterBlock.ObjectPortIn.Identifier;
                }
            }
            else
            {
                if (port.ValueType == ValueTypes.Double.Name)
                {
                    port.Identifier = ConverterBlock.DoublePortOut.Identifier;
                }
                else if (port.ValueType == ValueTypes.Int64.Name)
                {
                    port.Identifier = ConverterBlock.Int64PortOut.Identifier;
                }
                else if (port.ValueType == ValueTypes.Bool.Name)
                {
                    port.Identifier = ConverterBlock.BoolPortOut.Identifier;
                }
                else if (port.ValueType == ValueTypes.String.Name)
                {
                    port.Identifier = ConverterBlock.StringPortOut.Identifier;
                }
                else if (port.ValueType == ValueTypes.Object.Name)
                {
                    port.Identifier = ConverterBlock.ObjectPortOut.Identifier;
                }
            }
        }

        /// <summary>
        /// Copies the type of the block's first value port to its first DefaultValue property, so
        /// the default matches the port. A port counts when its identifier ends with ValuePort's
        /// identifier. An Object port leaves the property type as it was, and only the first
        /// matching port and property are handled.
        /// </summary>
        private static void TransformNewChannelBlock(PersistentWorkflowBlock block)
        {
            // find this guy's active port to learn its type
            for (var j = 0; j < block.Ports.Count; ++j)
            {
                if (!block.Ports[j].Identifier.EndsWith(SympholightCore.Workflow.Blocks.Io.Model.NewChannelBlock.ValuePort.Identifier, StringComparison.Ordinal))
                {
                    continue;
                }

                for (var k = 0; k < block.Properties.Count; ++k)
                {
                    if (block.Properties[k].Identifier != SympholightCore.Workflow.Blocks.Io.Properties.Constants.DefaultValueId)
                    {
                        continue;
                    }

                    // the property is not pointing to an object, so just copy the port's value if the port is not an object port
                    if (!block.Ports[j].ValueType.Equals(ValueTypes.Object.Name))
                    {
                        block.Properties[k].ValueType = block.Ports[j].ValueType;
                    }

                    break;
                }

                break;
            }
        }

        /// <summary>
        /// Retypes the first port named ValuePort to Object; every other port keeps its type.
        /// </summary>
        private static void TransformChannelTriggerBlock(PersistentWorkflowBlock block)
        {
            for (var j = 0; j < block.Ports.Count; ++j)
            {
                var port = block.Ports[j];
                if (port.Identifier == SympholightCore.Workflow.Blocks.Io.Model.ChannelTriggerBlock.ValuePort.Identifier)
                {
                    port.ValueType = ValueTypes.Object.Name;
                    break;
                }
            }
        }

        /// <summary>
        /// Same mapping as RenameConverterPorts without a direction: the explicit type picks one of
        /// the five typed value port identifiers of the new channel block.
        /// </summary>
        private static void RenameAggregatePorts(PersistentWorkflowPort port)
        {
            if (port.ValueType == ValueTypes.Double.Name)
            {
                port.Identifier = SympholightCore.Workflow.Blocks.Io.Model.NewChannelBlock.DoubleValuePort.Identifier;
            }
            else if (port.ValueType == ValueTypes.Int64.Name)
            {
                port.Identifier = SympholightCore.Workflow.Blocks.Io.Model.NewChannelBlock.Int64ValuePort.Identifier;
            }
            else if (port.ValueType == ValueTypes.Bool.Name)
            {
                port.Identifier = SympholightCore.Workflow.Blocks.Io.Model.NewChannelBlock.BoolValuePort.Identifier;
            }
            else if (port.ValueType == ValueTypes.String.Name)
            {
                port.Identifier = SympholightCore.Workflow.Blocks.Io.Model.NewChannelBlock.StringValuePort.Identifier;
            }
            else if (port.ValueType == ValueTypes.Object.Name)
            {
                port.Identifier = SympholightCore.Workflow.Blocks.Io.Model.NewChannelBlock.ObjectValuePort.Identifier;
            }
        }

        /// <summary>
        /// Maps any type name to one of Int64, Double, Bool, String or Object. Narrow numeric names
        /// go through IsolateType, generic names such as Any or Channel become Object, the five
        /// explicit names stay, and every other name becomes Int64. Examples: Int16 gives Int64,
        /// Int32 gives Double and Any gives Object.
        /// </summary>
        private static string MakePortTypeExplicit(string portType)
        {
            var newType = IsolateType(portType);

            // the port type was not isolated to a new type
            if (newType == portType)
            {
                // originally generic types now accept any object
                if (portType == ValueTypes.Typeless.Name || portType == ValueTypes.PortType.Name ||
                    portType == ValueTypes.DontCare.Name || portType == ValueTypes.Any.Name ||
                    portType == ValueTypes.Value.Name || portType == ValueTypes.Channel.Name)
                {
                    return ValueTypes.Object.Name;
                }

                // any other unknown type now is long
                if (portType != ValueTypes.Int64.Name && portType != ValueTypes.Double.Name &&
                    portType != ValueTypes.Bool.Name && portType != ValueTypes.String.Name && portType != ValueTypes.Object.Name)
                {
                    // Reached only for names outside both lists, so an unrecognised type becomes
                    // Int64 rather than being kept.
                    return ValueTypes.Int64.Name;
                }
            }

            return newType;
        }

        /// <summary>
        /// Collapses narrow numeric type names: Char, Byte and Int16 become Int64, Int32 becomes
        /// Double, and any other name is returned unchanged. Used directly for properties and
        /// inside MakePortTypeExplicit for ports.
        /// </summary>
        private static string IsolateType(string portType)
        {
            if (portType == ValueTypes.Char.Name ||
                portType == ValueTypes.Byte.Name ||
                portType == ValueTypes.Int16.Name)
            {
                return ValueTypes.Int64.Name;
            }

            if (portType == ValueTypes.Int32.Name)
            {
                return ValueTypes.Double.Name;
            }

            return portType;
        }
    }
}
