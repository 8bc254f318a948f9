/*
 * Rebuilds a design-time workflow model from its persisted form, and accepts format version 13
 * only. LoadFromPersistentModel clears the parent model inside a silent update, recreates the
 * tabs, then calls LoadBlocks. LoadBlocks creates the blocks and indexes every port by owning
 * block id and port identifier. It then drops blocks whose tab cannot be resolved, rebuilds signal
 * flags, repairs output ports holding several flags, and finally wires connections through that
 * port index. LoadPersistentTemplate reuses the same block, signal flag and connection steps for a
 * workflow template and returns its template block. Flags must be loaded after blocks and before
 * connections, because FixZombieSignalFlags rewrites the persisted flag ids that connections use.
 */
namespace SympholightCore.Workflow.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Torverex.Contracts.Internal.ShowManagement.Persistence;
    using Torverex.Scripting.Compatibility;

    using log4net;

    using SympholightCore.ShowManagement.Persistence;
    using SympholightCore.ShowManagement.Resources;
    using SympholightCore.ShowManagement.Persistence.WorkflowModel;
    using SympholightCore.Workflow.Persistence;

    /// <summary>
    /// Reads one persisted format; its only state is the target model, while the static helpers
    /// work on whatever model they are passed.
    /// </summary>
    public sealed class PersistentModelReader : IPersistentModelReader
    {
        public static int PersistentModelVersion;

        /// <summary>
        /// Target model that LoadFromPersistentModel clears and refills; the reader never replaces
        /// it.
        /// </summary>
        private readonly IDesignTimeWorkflowModel _parentModel;

        /// <summary>
        /// Holds the target model only; nothing is loaded until LoadFromPersistentModel is called.
        /// </summary>
        public PersistentModelReader(IDesignTimeWorkflowModel parent)
        {
            _parentModel = parent;
        }

        /// <summary>  Returns the design-time model type that this reader can handle.</summary>
        /// <seealso cref="IPersistentModelReader.GetEditableModelType"/>
        /// <returns>The design-time model type.</returns>
        public Type GetEditableModelType()
        {
            return typeof(DesignTimeWorkflowModel);
        }

        /// <summary>  Returns the XML serialization model type that this reader can handle.</summary>
        /// <seealso cref="IPersistentModelReader.GetPersistentModelType"/>
        /// <returns>The XML model type.</returns>
        public Type GetPersistentModelType()
        {
            return typeof(PersistentWorkflowModel);
        }

        /// <summary>  Returns the XML serialization model version that this reader can handle.</summary>
        /// <seealso cref="IPersistentModelReader.GetPersistentModelVersion"/>
        /// <returns>The XML model version.</returns>
        public int GetPersistentModelVersion()
        {
            // Must match the check in LoadFromPersistentModel, which rejects any model whose
            // Version is not 13.
            return 13;
        }

        /// <summary>
        /// Implementation for IPersistentModelReader.
        /// </summary>
        /// <param name="persistentModel">PersistentWorkflowModel</param>
        /// <seealso cref="IPersistentModelReader.LoadFromPersistentModel"/>
        /// <returns>true or false</returns>
        public bool LoadFromPersistentModel(IPersistentModel persistentModel)
        {
            // A wrong type, a null input or any version other than 13 returns false before the
            // model is touched, so its existing content stays.
            var persistentWorkflowModel = persistentModel as PersistentWorkflowModel;
            if (persistentWorkflowModel == null || persistentWorkflowModel.Version != 13)
            {
                return false;
            }

            // The silent update groups the clear and rebuild; EndSilentUpdate in the finally block
            // runs even when loading throws, and its result also decides success.
            _parentModel.BeginSilentUpdate();
            var success = false;
            try
            {
                _parentModel.Clear();
                foreach (var tab in persistentWorkflowModel.Tabs)
                {
                    var workflowTabModel = new WorkflowTabModel(tab.Name, tab.Id);
                    // Tabs are added in file order, each at index int.MaxValue, before any block
                    // exists, because LoadBlocks checks each block's ShowTab against TabList.
                    _parentModel.InsertTabAt(int.MaxValue, workflowTabModel);
                }

                success = LoadBlocks(_parentModel, persistentWorkflowModel);
            }
            finally
            {
                // When LoadBlocks or EndSilentUpdate reports false, or an exception skipped the
                // assignment of success, the half-built model is cleared. The exception still
                // propagates after this block.
                success &= _parentModel.EndSilentUpdate();
                if (!success)
                {
                    _parentModel.Clear();
                }

                // After a failed load, or a file with no tabs, a default main tab is created so
                // TabList has a tab to select below.
                if (_parentModel.TabList.Count == 0)
                {
                    _parentModel.CreateTab(Strings.KeyMainWorkflowTabName);
                }

                // The first tab becomes current on every outcome, including failure.
                _parentModel.CurrentTab = _parentModel.TabList[0];
            }

            return success;
        }

        /// <summary>
        /// Implementation for IPersistentModelReader. Not needed.
        /// </summary>
        /// <param name="persistentModel">not used</param>
        /// <seealso cref="IPersistentModelReader.UpdateFromPersistentModel"/>
        /// <returns>false</returns>
        public bool UpdateFromPersistentModel(IPersistentModel persistentModel)
        {
            return false;
        }

        /// <summary>
        /// Loads a template's blocks into model and returns the block whose id equals
        /// TemplateBlockId, or null when no loaded block has that id. It uses the same port index,
        /// signal flag and connection steps as LoadBlocks, but keeps unowned flags and only warns
        /// about them, and it ignores the connection result.
        /// </summary>
        public static IDesignTimeBlock LoadPersistentTemplate(IDesignTimeWorkflowModel model, IPersistentWorkflowTemplate persistentTemplate)
        {
            IDesignTimeBlock ret = null;
            // The keys are instances of a class without its own equality, so this comparer is
            // needed to match lookups by block id and port identifier value.
            var persistentBlockPortLookupById = new Dictionary<UidBlockPortName, IDesignTimePort>(new PortUidNameComparer());
            DesignTimeBlockTemplateModel opTemplate = null;

            foreach (var block in persistentTemplate.Blocks)
            {
                // Blocks that fail to be created or loaded return null and are skipped; their
                // ports stay out of the index, so connections to them later fail lookup.
                var source = LoadPersistentBlock(model, block);
                if (source == null)
                {
                    continue;
                }

                // If several blocks are DesignTimeBlockTemplateModel, the last one wins and is the
                // one that receives the template id and version.
                if (source is DesignTimeBlockTemplateModel temp)
                {
                    opTemplate = temp;
                    opTemplate.TemplateId = persistentTemplate.TemplateId;
                    opTemplate.Version = persistentTemplate.Version;
                }

                for (int i = 0; i < source.Ports.Count; i++)
                {
                    UidBlockPortName blockPortId = new UidBlockPortName()
                    {
                        OwningBlockId = source.Id,
                        PortIdentifier = source.Ports[i].Identifier
                    };

                    // Dictionary.Add throws ArgumentException on a repeated block id and port
                    // identifier pair, unlike LoadBlocks, which overwrites.
                    persistentBlockPortLookupById.Add(blockPortId, source.Ports[i]);
                }

                foreach (var port in source.InterchangeableInputs)
                {
                    if (port.CurrentContentType != InterchangeableInputType.Port)
                    {
                        continue;
                    }

                    // An interchangeable input whose content is a port is indexed under its owning
                    // block's id, so persisted connections can target it like a regular port.
                    var contentPort = (IDesignTimePort)port.CurrentContent;
                    UidBlockPortName blockPortId = new UidBlockPortName()
                    {
                        OwningBlockId = source.Id,
                        PortIdentifier = contentPort.Identifier
                    };

                    persistentBlockPortLookupById.Add(blockPortId, contentPort);
                }

                // The returned block is the one whose id equals TemplateBlockId. It is cast to
                // DesignTimeBlockTemplateModel, so that block must be one.
                if (source.Id == persistentTemplate.TemplateBlockId)
                {
                    ret = source;
                    ((DesignTimeBlockTemplateModel)ret).DisplayName = persistentTemplate.Name;
                }
            }

            var persistentSignalFlags = persistentBlockPortLookupById.Values;
            var signames = string.Empty;
            for (var i = 0; i < persistentTemplate.SignalFlags.Count; i++)
            {
                // Every template port is a candidate. A flag found on none of them keeps
                // OwningPort null; only its name is collected for the warning, and the flag is not
                // removed.
                var signalFlag = LoadPersistentSignalFlag(model, persistentTemplate.SignalFlags[i], persistentSignalFlags);
                if (signalFlag.OwningPort == null)
                {
                    signames += Strings.MultilineLogIndentation + signalFlag.Name;
                }
            }

            if (!string.IsNullOrEmpty(signames))
            {
                var tmpName = opTemplate == null ? string.Empty : opTemplate.DisplayName;
                // Example: two unowned flags X and Y give one warning made of the template name,
                // then the indentation string and X, then the indentation string and Y.
                ShowFileManager.NotifyLog.Warn($"{Strings.SignalFlagNotLoaded_IrrelevantOperation(tmpName)}{signames}");
            }

            // The result is discarded; failed connections appear only in the log entries written
            // inside LoadPersistentConnections.
            LoadPersistentConnections(persistentTemplate.Connections, persistentBlockPortLookupById, persistentTemplate.Blocks);

            // Names are finalised only after all connections exist. A template without an
            // DesignTimeBlockTemplateModel block skips this.
            opTemplate?.FinishChangeNames();

            return ret;
        }

        /// <summary>
        /// Loads all blocks, signal flags and connections of a workflow model into model. It
        /// returns true on every path; missing blocks, dropped flags and failed connections only
        /// produce log entries.
        /// </summary>
        public static bool LoadBlocks(IDesignTimeWorkflowModel model, PersistentWorkflowModel persistentModel)
        {
            // build operation lookup
            var persistentBlockPortLookupById = new Dictionary<UidBlockPortName, IDesignTimePort>(
                new PortUidNameComparer());

            // this is for preventing the data loss for db block causing by including invalid blocks
            var tabIds = new List<Guid>();
            // Maps a ShowTab id to the ids of the blocks whose ShowTab matches no tab in TabList.
            var danglingBlocks = new Dictionary<Guid, HashSet<Guid>>();

            for (var i = 0; i < persistentModel.Blocks.Count; i++)
            {
                var source = persistentModel.Blocks[i];
                var operation = LoadPersistentBlock(model, source);
                if (operation == null)
                {
                    continue;
                }

                for (var j = 0; j < operation.Ports.Count; j++)
                {
                    var port = operation.Ports[j];
                    var blockPortId = new UidBlockPortName()
                    {
                        OwningBlockId = operation.Id,
                        PortIdentifier = port.Identifier,
                    };

                    // Indexer assignment lets a later block with the same id and port identifier
                    // replace the earlier entry instead of throwing.
                    persistentBlockPortLookupById[blockPortId] = port;
                }

                foreach (var inputPort in operation.InterchangeableInputs)
                {
                    if (inputPort.CurrentContentType != InterchangeableInputType.Port)
                    {
                        continue;
                    }

                    var port = (IDesignTimePort)inputPort.CurrentContent;
                    var blockPortId = new UidBlockPortName()
                    {
                        OwningBlockId = operation.Id,
                        PortIdentifier = port.Identifier,
                    };

                    persistentBlockPortLookupById[blockPortId] = port;
                }
            }

            // Runs after all blocks exist, so every template block's id can be collected into
            // tabIds before the dangling groups are judged.
            for (int i = 0; i < model.Blocks.Count; i++)
            {
                var is_dangling = true;
                for (int index = 0; index < model.TabList.Count; index++)
                {
                    // Template block ids go into tabIds, possibly more than once, because this
                    // check sits inside the tab loop. When TabList is empty the loop never runs,
                    // so no template id is collected and every block counts as dangling.
                    if (model.Blocks[i] is DesignTimeBlockTemplateModel operationTemplate)
                    {
                        tabIds.Add(operationTemplate.Id);
                    }

                    // A block stops being dangling at the first tab whose TabIdentifier equals its
                    // ShowTab.
                    if (model.Blocks[i].ShowTab == model.TabList[index].TabIdentifier)
                    {
                        is_dangling = false;
                        break;
                    }
                }

                if (is_dangling)
                {
                    var block = model.Blocks[i];
                    if (!danglingBlocks.TryGetValue(block.ShowTab, out HashSet<Guid> blocks))
                    {
                        blocks = new HashSet<Guid>() { block.Id };
                        danglingBlocks.Add(block.ShowTab, blocks);
                    }
                    else
                    {
                        blocks.Add(block.Id);
                    }
                }
            }

            // A dangling group survives when its ShowTab is a template block's id. Example: block
            // B has ShowTab T and no tab T exists; if a template block with id T exists, B is
            // kept, otherwise B is removed.
            foreach (var invalidTabId in danglingBlocks.Where(_ => !tabIds.Contains(_.Key)))
            {
                ShowFileManager.NotifyLog.ErrorFormat($"A invalid tab({invalidTabId.Key}) has been detected. Those blocks will be removed.");
                foreach (var blockId in invalidTabId.Value)
                {
                    var block = model.FindBlockByBlockId(blockId);
                    ShowFileManager.NotifyLog.ErrorFormat($"The show block with type {block.DisplayName} and ID {block.Id} had an invalid tab ID and is being removed.");

                    model.RemoveDesignTimeBlock(block);

                    // Removing the block's keys from the index keeps signal flags from attaching
                    // to its ports and makes connections to it fail lookup, instead of wiring them
                    // to a removed block.
                    var garbages = new List<UidBlockPortName>();

                    foreach (UidBlockPortName garbage in persistentBlockPortLookupById.Keys)
                    {
                        if (garbage.OwningBlockId.Equals(block.Id))
                        {
                            garbages.Add(garbage);
                        }
                    }

                    for (int i = 0; i < garbages.Count; i++)
                    {
                        persistentBlockPortLookupById.Remove(garbages[i]);
                    }
                }
            }

            // establish the external mapping from persistent outports to design time signalflags
            var persistentSignalFlags = new List<IDesignTimePort>();

            // Passing the index values means that only ports of blocks still in the model can own
            // a loaded flag.
            for (var i = 0; i < persistentModel.SignalFlags.Count; i++)
            {
                var signalFlag =
                    LoadPersistentSignalFlag(
                        model,
                        persistentModel.SignalFlags[i],
                        persistentBlockPortLookupById.Values);

                if (signalFlag.OwningPort == null)
                {
                    // A flag that no port carries is logged and removed from the model.
                    ShowFileManager.NotifyLog.ErrorFormat(Strings.SignalFlagNotLoaded(signalFlag.Name));
                    model.RemoveSignalFlag(signalFlag.Id);
                }
                else if (model.FindBlockByBlockId(signalFlag.OwningPort.Owner.Id) == null)
                {
                    // The owning port's block is not found in the model, so this flag is dropped
                    // as well.
                    ShowFileManager.NotifyLog.ErrorFormat(Strings.SignalFlagNotLoaded_IrrelevantOperation(signalFlag.Name));
                    model.RemoveSignalFlag(signalFlag.Id);
                }
                else if (signalFlag.OwningPort != null
                    && signalFlag.OwningPort.Direction == PortDirection.Out
                    && signalFlag.OwningPort.SignalFlags.Count > 1)
                {
                    // save the port to be fixed later
                    persistentSignalFlags.Add(signalFlag.OwningPort);
                }
            }
            // Must run before LoadPersistentConnections, because it rewrites SignalFlagId on the
            // persisted connections and Connect below reads that id.
            FixZombieSignalFlags(persistentSignalFlags, model, persistentModel);

            // establish the connections from persistent-to-persistent connections
            var success = LoadPersistentConnections(persistentModel.Connections, persistentBlockPortLookupById, persistentModel.Blocks);
            if (!success)
            {
                ShowFileManager.NotifyLog.Error(Strings.CheckMissingBlock);
            }

            return true;
        }

        /// <summary>
        /// Creates one block from its persisted data. The block type is the first entry in
        /// BlockTypes whose Identifier equals source.Type; when none matches, null is passed on as
        /// the type.
        /// </summary>
        public static IDesignTimeBlock LoadPersistentBlock(IDesignTimeWorkflowModel model, PersistentWorkflowBlock source, bool withoutTargetId = false)
        {
            IBlockType blockType = null;

            foreach (var type in model.BlockTypes)
            {
                if (type.Identifier.Equals(source.Type))
                {
                    blockType = type;
                    break;
                }
            }

            var destination = model.CreateDesignTimeBlock(
                blockType,
                source.PosX,
                source.PosY,
                source.TabView,
                source.TargetId,
                source.Id,
                source.ScheduleMode,
                source.ScheduleInstance);

            // A null result from CreateDesignTimeBlock is logged with the type, display name and
            // id, and the block is skipped.
            if (destination == null)
            {
                ShowFileManager.NotifyLog.Error($"Block Must be one type: {source.Type}. It has been removed in WorkflowModelDefinition.xml? Display Name: {source.DisplayName}; Id: {source.Id}");
                return null;
            }

            if (!destination.LoadPersistentBlock(source, ShowFileManager.Log, withoutTargetId))
            {
                // A block whose own data fails to load is removed again, so no half-loaded block
                // stays in the model.
                model.RemoveDesignTimeBlock(destination);
                return null;
            }

            return destination;
        }

        /// <summary>
        /// Creates a flag and attaches it to every port in ports whose SignalFlags list holds its
        /// id. The flag is added to model whether or not any port matched, and callers then remove
        /// or report the unowned ones.
        /// </summary>
        public static ISignalFlag LoadPersistentSignalFlag(
            IDesignTimeWorkflowModel model,
            PersistentWorkflowSignalFlag source,
            ICollection<IDesignTimePort> ports)
        {
            // A null or empty Color selects the constructor without a color.
            ISignalFlag designTimeSignalFlag = string.IsNullOrEmpty(source.Color) ?
                new SignalFlag(model, source.Id, source.Name) :
                new SignalFlag(model, source.Id, source.Name, new ProPhotoColor(source.Color));

            foreach (var port in ports)
            {
                if (port.SignalFlags.Contains(designTimeSignalFlag.Id))
                {
                    designTimeSignalFlag.AddPort(port);
                }
            }

            model.AddSignalFlag(designTimeSignalFlag);
            return designTimeSignalFlag;
        }

        /// <summary>
        /// Repairs output ports that carry more than one signal flag. Each port keeps at most one
        /// flag, and every persisted connection from that port is rewritten to use it. Removed
        /// flags that are left without an owning port are deleted from the model.
        /// </summary>
        private static void FixZombieSignalFlags(List<IDesignTimePort> persistentSignalFlags, IDesignTimeWorkflowModel model, PersistentWorkflowModel persistentModel)
        {
            // some old show files conatin the ports which use incorrect signalflag. fix it.
            var removedSignalFlags = new HashSet<Guid>();
            var total = 0;
            foreach (var port in persistentSignalFlags)
            {
                // The copy is needed because RemoveSignalFlag changes port.SignalFlags while this
                // loop runs. Example: with flags [A, B, C], where B is not defined in the file and
                // A and C are each used by a connection from this port, B is removed here, leaving
                // [A, C].
                var validSigs = new List<Guid>(port.SignalFlags);

                // remove all signalflags from that port which aren't defined or connected to anything
                foreach (var sigId in validSigs)
                {
                    // A flag is kept only if the file defines it and some persisted connection
                    // from this exact block and port uses it.
                    var isDefined = persistentModel.SignalFlags.Any(_ => _.Id == sigId);
                    var isUnconnected = false;
                    if (isDefined)
                    {
                        var connection = persistentModel.Connections.Find(_ => _.SignalFlagId == sigId && _.OutBlockId == port.Owner.Id && _.OutPortIdentifier == port.Identifier);
                        isUnconnected = connection == null;
                    }

                    if (!isDefined || isUnconnected)
                    {
                        var unusedSigflag = port.GetSignalFlag(sigId);
                        var unusedName = unusedSigflag == null ? string.Empty : Strings.MultilineLogIndentation + unusedSigflag.Name + Strings.MultilineLogIndentation;
                        ShowFileManager.Log.ErrorFormat($"Removing unused signal flag{unusedName} ({sigId}) from port {port.Identifier} of block {port.Owner.Id}.");
                        port.RemoveSignalFlag(sigId);
                        removedSignalFlags.Add(sigId);
                    }
                }

                // determine the connected signalflag associated with this port
                var connections = persistentModel.Connections.Where(_ => _.OutBlockId == port.Owner.Id && _.OutPortIdentifier == port.Identifier).ToList();
                var correctSigId = Guid.Empty;
                var correctSigflag = (ISignalFlag)null;
                // The first remaining flag is the one kept; in the example above that is A, and C
                // is stripped below. With no flags left, the id stays Guid.Empty.
                if (port.SignalFlags.Count > 0)
                {
                    correctSigId = port.SignalFlags[0];
                    correctSigflag = port.GetSignalFlag(correctSigId);
                }

                // update the persistent data with the correct signal flag to be used again later.
                foreach (var pcon in connections)
                {
                    // Persisted connections are changed in place so that LoadPersistentConnections
                    // later connects with the kept flag; SignalFlagIdSpecified is false when no
                    // flag remains.
                    pcon.SignalFlagId = correctSigId;
                    pcon.SignalFlagIdSpecified = correctSigId != Guid.Empty;
                }

                var incorrectSigIds = new List<Guid>(port.SignalFlags);

                // remove every signalflag beyond the first one from the ports using it
                for (var j = 1; j < incorrectSigIds.Count; j++)
                {
                    var sigId = incorrectSigIds[j];
                    var sigName = port.GetSignalFlag(sigId);
                    var affected = 0;
                    var correctedSignalFlagName = correctSigflag == null ? string.Empty : Strings.MultilineLogIndentation + correctSigflag.Name + Strings.MultilineLogIndentation;
                    var name = sigName == null ? string.Empty : Strings.MultilineLogIndentation + sigName.Name + Strings.MultilineLogIndentation;

                    if (sigName != null)
                    {
                        // Iterates a copy of Ports, so the loop does not enumerate the collection
                        // that RemoveSignalFlag may change.
                        foreach (var otherPort in sigName.Ports.ToArray())
                        {
                            ShowFileManager.Log.WarnFormat(Strings.ClearingZombieSignalFlag
                                + Strings.MultilineLogIndentation + otherPort.Owner.DisplayName
                                + Strings.MultilineLogIndentation + otherPort.DisplayName
                                + Strings.MultilineLogIndentation + name
                                + Strings.MultilineLogIndentation + correctedSignalFlagName);

                            otherPort.RemoveSignalFlag(sigId);
                            affected++;
                            // total counts port removals across all ports for the final report,
                            // while affected counts them for this flag only.
                            total++;
                        }
                    }

                    ShowFileManager.Log.WarnFormat(
                        Strings.RemovingZombieSignalFlag(
                            name,
                            sigId,
                            port.Identifier,
                            port.Owner.Id,
                            correctedSignalFlagName,
                            correctSigId,
                            affected));

                    removedSignalFlags.Add(sigId);
                }
            }

            // last double-check of removal of un-owned signal flags and log messages of the proces and final summary
            foreach (var sigId in removedSignalFlags)
            {
                // Only flags that now have no owning port are deleted; a flag still owned
                // elsewhere stays.
                var candidate = model.GetSignalFlag(sigId);
                if (candidate != null && candidate.OwningPort == null)
                {
                    model.RemoveSignalFlag(sigId);
                }
            }

            if (removedSignalFlags.Count > 0)
            {
                // One summary gives the number of distinct removed flag ids and the total number
                // of port removals.
                ShowFileManager.NotifyLog.WarnFormat(
                    Strings.InvalidSignalFlagReferenceReport(
                        removedSignalFlags.Count,
                        total));
            }
        }

        /// <returns>false if at least one connection fails to load</returns>
        private static bool LoadPersistentConnections(
            IReadOnlyList<PersistentWorkflowConnection> persistentConnections,
            IReadOnlyDictionary<UidBlockPortName, IDesignTimePort> persistentBlockPortLookupById,
            IList<PersistentWorkflowBlock> blocks)
        {
            // Stays true only if every connection finds both ports, connects and, when a color is
            // set, parses that color. Each failure is logged and the loop moves on to the next
            // connection.
            var success = true;

            foreach (var persistentConnection in persistentConnections)
            {
                var inPortLookupId = new UidBlockPortName()
                {
                    OwningBlockId = persistentConnection.InBlockId,
                    PortIdentifier = persistentConnection.InPortIdentifier,
                };

                IDesignTimePort inPort;
                // For a missing in-port, the error names both blocks from the persisted block list
                // when they are found there, and otherwise shows the raw Guid.
                if (!persistentBlockPortLookupById.TryGetValue(inPortLookupId, out inPort))
                {
                    var inBlockName = persistentConnection.InBlockId.ToString();
                    var affectedInCon = blocks.FirstOrDefault(_ => _.Id == persistentConnection.InBlockId);
                    if (affectedInCon != null)
                    {
                        inBlockName = string.Format(ShowManagement.Resources.Strings.WithIdFormat_BlockDisplayName_Type_ID_(), affectedInCon.DisplayName, affectedInCon.Type, persistentConnection.InBlockId);
                    }

                    var outBlockName = persistentConnection.OutBlockId.ToString();
                    var affectedOutCon = blocks.FirstOrDefault(_ => _.Id == persistentConnection.OutBlockId);
                    if (affectedOutCon != null)
                    {
                        outBlockName = string.Format(ShowManagement.Resources.Strings.WithIdFormat_BlockDisplayName_Type_ID_(), affectedOutCon.DisplayName, affectedOutCon.Type, persistentConnection.OutBlockId);
                    }

                    ShowFileManager.Log.Error($"Couldn't find input port for connection from {inBlockName}:{persistentConnection.InPortIdentifier} to {outBlockName}:{persistentConnection.OutPortIdentifier}");

                    success = false;
                    continue;
                }

                var outPortLookupId = new UidBlockPortName()
                {
                    OwningBlockId = persistentConnection.OutBlockId,
                    PortIdentifier = persistentConnection.OutPortIdentifier,
                };

                IDesignTimePort outPort;
                if (!persistentBlockPortLookupById.TryGetValue(outPortLookupId, out outPort))
                {
                    var outBlockName = persistentConnection.OutBlockId.ToString();
                    var affectedOutCon = blocks.FirstOrDefault(_ => _.Id == persistentConnection.OutBlockId);
                    if (affectedOutCon != null)
                    {
                        outBlockName = string.Format(ShowManagement.Resources.Strings.WithIdFormat_BlockDisplayName_Type_ID_(), affectedOutCon.DisplayName, affectedOutCon.Type, persistentConnection.OutBlockId);
                    }

                    var inBlockName = persistentConnection.InBlockId.ToString();
                    var affectedInCon = blocks.FirstOrDefault(_ => _.Id == persistentConnection.InBlockId);
                    if (affectedInCon != null)
                    {
                        inBlockName = string.Format(ShowManagement.Resources.Strings.WithIdFormat_BlockDisplayName_Type_ID_(), affectedInCon.DisplayName, affectedInCon.Type, persistentConnection.InBlockId);
                    }

                    ShowFileManager.Log.Error($"Couldn't find output port for connection from {outBlockName}:{persistentConnection.OutPortIdentifier} to {inBlockName}:{persistentConnection.InPortIdentifier}");

                    success = false;
                    continue;
                }

                // Connect is called on the in-port with the out-port and the persisted flag id,
                // which FixZombieSignalFlags may have rewritten.
                var designTimeConnection =
                    inPort.Connect(outPort, persistentConnection.SignalFlagId);
                if (designTimeConnection == null)
                {
                    ShowFileManager.Log.Error($"Connection to output port failed. Port identifier: {outPort.Identifier}. Input port identifier: {inPort.Identifier}");

                    success = false;
                    continue;
                }

                if (!string.IsNullOrEmpty(persistentConnection.Color))
                {
                    try
                    {
                        // When the color cannot be parsed, the error is logged and the remaining
                        // connections are still loaded.
                        designTimeConnection.Color = new ProPhotoColor(persistentConnection.Color);
                    }
                    catch (Exception ex)
                    {
                        // The connection already exists at this point and only its color is
                        // missing, yet the load still counts as failed.
                        ShowFileManager.Log.Error($"Couldn't read color '{persistentConnection.Color}' of connection from {outPort.Identifier} to {inPort.Identifier}", ex);
                        success = false;
                        continue;
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Lookup key made of the owning block id and the port identifier; it has no equality of
        /// its own, so dictionaries must use PortUidNameComparer.
        /// </summary>
        private sealed class UidBlockPortName
        {
            public Guid OwningBlockId;

            public string PortIdentifier;

            public UidBlockPortName()
            {
            }
        }

        private sealed class PortUidNameComparer : IEqualityComparer<UidBlockPortName>
        {
            public bool Equals(UidBlockPortName x, UidBlockPortName y)
            {
                // Two null keys are equal, while a null and a non-null key never are.
                if ((x == null && y != null)
                    || (x != null && y == null))
                {
                    return false;
                }

                if (x == null)
                {
                    return true;
                }

                // Uses Guid equality plus a case-sensitive ordinal string comparison; a null
                // PortIdentifier on x throws NullReferenceException.
                return x.OwningBlockId.Equals(y.OwningBlockId) &&
                    x.PortIdentifier.Equals(y.PortIdentifier);
            }

            public int GetHashCode(UidBlockPortName obj)
            {
                // XOR of both parts keeps equal keys at equal hashes; a null PortIdentifier throws
                // here too.
                return obj.OwningBlockId.GetHashCode()
                    ^ obj.PortIdentifier.GetHashCode();
            }
        }
    }
}
