/*
 * Upgrades a version 10 workflow model to version 11 in place. UpdateModel walks the blocks. A
 * GetCurrentProjectContentObject block has its target resolved through the content model; its
 * connections are then either moved onto an existing VariableStorage block with the same target,
 * in which case the block is removed, or the block itself is turned into a VariableStorage block.
 * Three fade block types have their "mode" property value rewritten through propertyValueMap.
 */
namespace SympholightCore.ShowManagement.Persistence.WorkflowModel {
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;

  using Autofac;

  using Torverex.Contracts.Internal.ShowManagement.Persistence;

  using log4net;

  using SympholightCore.Blocks;
  using SympholightCore.Devices;
  using SympholightCore.ShowManagement.Persistence.ContentModel;


  public sealed class PersistentWorkflowModelUpdater10To11 : IPersistentModelUpdater {
    

    #region Fields

    private static readonly ILog logger = LogManager.GetLogger("Showmanagement");
    /// <summary>
    /// Maps old "mode" property values to replacement values; a value that is not a key is left as
    /// it is.
    /// </summary>
    private readonly Dictionary<String, String> propertyValueMap = new Dictionary<String, String>();


    #endregion Fields




    #region Constructors

    public PersistentWorkflowModelUpdater10To11() {
      propertyValueMap["Torverex.Scripting.Block.FadeChannelUntilEqual"] = "4dcb5d7a-9f57-4116-9daf-48aa49c20852";
      propertyValueMap["Torverex.Scripting.Block.FadeChannelUntilGreater"] = "c22f0436-89fa-4135-bafe-8c5c430ffc12";
      propertyValueMap["Torverex.Scripting.Block.FadeChannelUntilGreaterEqual"] = "1b252d9c-aa3c-4e6c-b519-2973d3abf064";
      propertyValueMap["Torverex.Scripting.Block.FadeChannelUntilLess"] = "efaba603-58d7-402b-9f33-1ac614df9707";
      propertyValueMap["Torverex.Scripting.Block.FadeChannelUntilLessEqual"] = "0fe53316-278e-42f1-932b-c008328a6bcf";
      propertyValueMap["Torverex.Scripting.Block.FadeChannelUntilNotEqual"] = "e4ba86fc-1dd1-4fe2-923b-140eb5b05837";
      propertyValueMap["Torverex.Scripting.Block.WaitTimecodeUntilEqual"] = "f483e5ba-75dc-4ccd-9070-5728028f77df";
    }

    #endregion Constructors




    #region Methods
    

    #region IPersistentModelUpdater Members

    /// <summary>
    /// The type and version pair below tells the caller which persisted models this updater can
    /// take.
    /// </summary>
    public Type GetPersistentModelType() {
      return typeof(PersistentWorkflowModel);
    }

    public ReadOnlyCollection<Int32> GetSupportedPreviousVersions() {
      var versions = new List<Int32> { 10 };
      return versions.AsReadOnly();
    }

    public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels) {
      var workflowModel = previousModel as PersistentWorkflowModel;

      // A model of another type or version is returned unchanged, so the method does nothing to
      // input it does not handle.
      if (workflowModel == null || previousModel.Version != 10)
        return previousModel;

      workflowModel.Version = 11;

      var blocksToAdd = new List<PersistentWorkflowBlock>();

      foreach (var block in workflowModel.Blocks) {
        if (block.Type.Equals("Torverex.Scripting.Block.GetCurrentProjectContentObject")) {
          // First throws InvalidOperationException if allModels has no PersistentContentModel.
          // This is reached only when such a content block exists, so models without one need no
          // content model.
          var contentModel = allModels.First(x => x is PersistentContentModel) as PersistentContentModel;
          this.ReadContentBlock(workflowModel, block, contentModel, ref blocksToAdd);

        } else if (block.Type.Equals("Torverex.Scripting.Block.FadeChannelUntilEqual") ||
          block.Type.Equals(FadeChannelUntilGreater.Identifier) ||
          block.Type.Equals(FadeChannelUntilLess.Identifier)) {
          // The mode value, not the block type, is looked up in the map, so only the three block
          // types tested above are ever rewritten.
          this.ReadFadeChannelUntil(block);
        }
      }

      // The collected blocks are removed here, after the foreach, because removing from Blocks
      // inside that loop would throw InvalidOperationException.
      foreach (var blockToAdd in blocksToAdd)
        workflowModel.Blocks.Remove(blockToAdd);

      return workflowModel;
    }

    #endregion IPersistentModelUpdater Members



    /// <summary>
    /// The block first gets its resolved target. If another VariableStorage block already uses that
    /// target and all connections can be moved to it, the block is queued for removal. Otherwise
    /// the block is converted in place: its properties are cleared, its type is set to
    /// VariableStorage and its first "Value" port is removed.
    /// </summary>
    private void ReadContentBlock(PersistentWorkflowModel model, PersistentWorkflowBlock currentBlock, PersistentContentModel contentModel, ref List<PersistentWorkflowBlock> blocksToAdd) {
      var block = currentBlock;
      var targetId = ConvertContentIdToIdentifier(contentModel, block.TargetId);

      block.TargetId = targetId;
      PersistentWorkflowBlock outgoingBlock = null;

      var replace = false;

      if (!string.IsNullOrEmpty(targetId)) {
        // The block itself is excluded, and only the first matching VariableStorage block is
        // tried.
        outgoingBlock = model.Blocks.FirstOrDefault(x => x.Id != block.Id && x.TargetId == targetId && x.Type == VariableStorage.Identifier);

        if (outgoingBlock != null)
          replace = ReplaceUserBlockWithVariableStorageBlock(model, block, outgoingBlock);
      }

      if (!replace) {
        // A matching block existed but its connections could not be moved, so the converted block
        // gets an empty target rather than the same target as that block.
        if (outgoingBlock != null) {
          block.TargetId = string.Empty;
          logger.Info(string.Format("Unknown target identifier of GetCurrentProjectContentObject block \"{0}\", because of no device substitue in channel block \"{1}\"", block.Id, outgoingBlock.Id));
        }
        block.Properties.Clear();
        block.Type = VariableStorage.Identifier;

        // Only the first port named "Value" is removed; break also stops the loop before the
        // shifted indices matter.
        for (var i = 0; i < block.Ports.Count; i++) {
          if (block.Ports[i].Identifier == "Value") {
            block.Ports.RemoveAt(i);
            break;
          }
        }
      } else {
        blocksToAdd.Add(block);
      }
    }

    /// <summary>
    /// Returns false, changing nothing, unless writerBlock is a VariableStorage block and
    /// readerBlock a GetCurrentProjectContentObject block. For each connection whose InBlockId is
    /// the reader, the writer's connection on the same InPortIdentifier must not differ in
    /// SignalFlagIdSpecified. Example: the reader has connections on ports A and B, and the writer
    /// has A with a flag while the reader's A has none; then 1 of 2 matches and nothing is moved.
    /// </summary>
    private static Boolean ReplaceUserBlockWithVariableStorageBlock(PersistentWorkflowModel model, PersistentWorkflowBlock readerBlock, PersistentWorkflowBlock writerBlock) {
      if (writerBlock == null || writerBlock.Type != VariableStorage.Identifier || readerBlock.Type != "Torverex.Scripting.Block.GetCurrentProjectContentObject")
        return false;

      var outgoingConnections = model.Connections.FindAll(x => x.InBlockId == readerBlock.Id);
      var incomingConnections = model.Connections.FindAll(x => x.InBlockId == writerBlock.Id);

      var sameConnections = new List<PersistentWorkflowConnection>(outgoingConnections.Count);
      foreach (var outgoing in outgoingConnections) {
        var other = incomingConnections.Find(x => x.InPortIdentifier == outgoing.InPortIdentifier);
        if (other != null && other.SignalFlagIdSpecified != outgoing.SignalFlagIdSpecified)
          continue;
        sameConnections.Add(outgoing);
      }

      // This makes the move all-or-nothing: connections are retargeted only when every one of them
      // passed.
      if (sameConnections.Count != outgoingConnections.Count)
        return false;

      // Connections are retargeted by rewriting InBlockId to the writer's Id; no connection is
      // added or deleted.
      foreach (var outgoing in outgoingConnections) {
        outgoing.InBlockId = writerBlock.Id;
      }

      return true;
    }

    /// <summary>
    /// Parses targetId as a Guid and finds the content object of type Torverex.Content.Content with
    /// that ID. It then reads that object's Identifier property value and returns the ID of the
    /// first Output whose TargetContents values contain it. An empty string comes back if the input
    /// is empty or not a Guid, or if the object, the property or a matching output is missing.
    /// </summary>
    private static String ConvertContentIdToIdentifier(PersistentContentModel model, String targetId) {
      if (String.IsNullOrEmpty(targetId) || model == null)
        return String.Empty;

      var result = String.Empty;

      Guid id;
      if (Guid.TryParse(targetId, out id)) {
        var o = model.ContentObjects.Find(x => x.ID == id && x.Type == "Torverex.Content.Content");
        var p = o != null ? o.Properties.Find(x => x.Name == "Torverex.Content.Content.Identifier") : null;
        if (p != null) {
          var op = p.Value;

          var outputs = model.ContentObjects.FindAll(x => x.Type == "Torverex.Sympholight.Output");
          for (var i = 0; i < outputs.Count; i++) {
            var output = outputs[i];
            var used = output.Properties.Exists(y => y.Name == "Torverex.Sympholight.Output.TargetContents" && y.Values.Exists(z => z == op));
            if (used) {
              result = output.ID.ToString();
              break;
            }
          }
        }
      }

      return result;
    }

    /// <summary>
    /// The block is left unchanged if it has no "mode" property or if the mode value is not a key
    /// in propertyValueMap.
    /// </summary>
    private void ReadFadeChannelUntil(PersistentWorkflowBlock block) {
      var oldProperty = block.Properties.Find(x => x.Identifier == "mode");
      String newPropertyValue;

      if (oldProperty != null && propertyValueMap.TryGetValue(oldProperty.Value, out newPropertyValue)) {
        oldProperty.Value = newPropertyValue;
      }
    }
    #endregion Methods
  }

}
