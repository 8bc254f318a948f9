/*
 * Upgrades a version 11 workflow model to version 12 by handing its block, connection and signal
 * flag lists to PersistentWorkflowContentUpdater11To12. The lists are passed by ref, so that
 * updater can replace the lists on the model as well as change their contents.
 */
namespace SympholightCore.ShowManagement.Persistence.WorkflowModel {
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;


  using Torverex.Contracts.Internal.ShowManagement.Persistence;

  using SympholightCore.ShowManagement.Persistence.Workflow;

  public sealed class PersistentWorkflowModelUpdater11To12 : IPersistentModelUpdater {

    #region Constructors

    public PersistentWorkflowModelUpdater11To12() {
    }

    #endregion


    #region Methods

    #region IPersistentModelUpdater Members

    public Type GetPersistentModelType() {
      return typeof(PersistentWorkflowModel);
    }

    public ReadOnlyCollection<Int32> GetSupportedPreviousVersions() {
      var versions = new List<Int32>{ 11 };
      return versions.AsReadOnly();
    }

    public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels) {
      var workflowModel = previousModel as PersistentWorkflowModel;

      // Any model other than a version 11 workflow model is returned as it came in.
      if (workflowModel == null || previousModel.Version != 11)
        return previousModel;

      // The version is raised before the content update runs.
      workflowModel.Version = 12;

      IPersistentWorkflowContentUpdater contentUpgrader = new PersistentWorkflowContentUpdater11To12();
      // Passing by ref needs Blocks, Connections and SignalFlags to stay fields; as properties
      // this call would not compile.
      contentUpgrader.UpdateContent(ref workflowModel.Blocks, ref workflowModel.Connections, ref workflowModel.SignalFlags);

      return workflowModel;
    }

    #endregion IPersistentModelUpdater Members

    #endregion Methods
  }
}
