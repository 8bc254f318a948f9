/*
 * Upgrades a version 12 workflow model to version 13. It first runs
 * PersistentWorkflowContentUpdater12To13 over the blocks, connections and signal flags, and then
 * sets up the follow-redirects property on every HttpRequest block. A block that already stores
 * the property gets it set to true; a block that lacks it gets it added as false.
 */
namespace SympholightCore.ShowManagement.Persistence.WorkflowModel {
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;

  using Torverex.Contracts.Internal.ShowManagement.Persistence;

  using SympholightCore.ShowManagement.Persistence.Workflow;
  using SympholightCore.Workflow.Blocks.Http;
  using SympholightCore.Workflow.Model.Descriptors;

  public sealed class PersistentWorkflowModelUpdater12To13 : IPersistentModelUpdater {
    public PersistentWorkflowModelUpdater12To13() {
    }

    public Type GetPersistentModelType() {
      return typeof(PersistentWorkflowModel);
    }

    public ReadOnlyCollection<Int32> GetSupportedPreviousVersions() {
      var versions = new List<Int32> { 12 };
      return versions.AsReadOnly();
    }

    public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels) {
      var workflowModel = previousModel as PersistentWorkflowModel;

      // Any model other than a version 12 workflow model is returned unchanged.
      if (workflowModel == null || previousModel.Version != 12)
        return previousModel;

      workflowModel.Version = 13;

      IPersistentWorkflowContentUpdater contentUpgrader = new PersistentWorkflowContentUpdater12To13();
      // The content updater runs first, so the HttpRequest loop below sees the blocks it produced.
      contentUpgrader.UpdateContent(ref workflowModel.Blocks, ref workflowModel.Connections, ref workflowModel.SignalFlags);

      foreach (var block in workflowModel.Blocks) {
        if (block.Type.Equals(HttpRequest.Identifier)) {
          Boolean propertyExists;
          this.SetFollowRedirectsDefaultToTrue(block, HttpRequest.FollowRedirectsProperty.Identifier, out propertyExists);
          // Blocks without the property get it added with the value false.
          if(!propertyExists)
            this.AddBooleanProperty(block, HttpRequest.FollowRedirectsProperty, false);
        }
      }

      return workflowModel;
    }

    /// <summary>
    /// Adds nothing when descriptor is null. The value is stored as Boolean.TrueString or
    /// Boolean.FalseString, "True" or "False", and the value type is taken from
    /// descriptor.Type.ToString().
    /// </summary>
    private void AddBooleanProperty(PersistentWorkflowBlock block, BoolBlockPropertyDescriptor descriptor, bool valueIfNotFound) {
      if (descriptor != null) {
        var prop = new PersistentWorkflowProperty() {
          ValueType = descriptor.Type.ToString(),
          Identifier = descriptor.Identifier,
          Value = valueIfNotFound ? Boolean.TrueString : Boolean.FalseString
        };
        block.Properties.Add(prop);
      }
    }

    /// <summary>
    /// Only the first property with the given identifier is changed, and it becomes "True" whatever
    /// it held before; for example, a stored "False" becomes "True". propertyExists reports whether
    /// such a property was found.
    /// </summary>
    private void SetFollowRedirectsDefaultToTrue(PersistentWorkflowBlock block, String followRedirectsPropertyIdentifier, out bool propertyExists) {
      propertyExists = false;
      for (var i = 0; i < block.Properties.Count; i++) {
        if (block.Properties[i].Identifier.Equals(followRedirectsPropertyIdentifier)) {
          block.Properties[i].Value = Boolean.TrueString;
          propertyExists = true;
          break;
        }
      }
    }
  }
}
