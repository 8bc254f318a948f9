/*
 * Migrates a version 9 workflow model to version 10 in place. It sets the version and then passes
 * the model's block, connection and signal flag fields by reference to
 * PersistentWorkflowContentUpdater9To10, so that updater can change their contents or replace them
 * entirely.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SympholightCore.ShowManagement.Persistence.Workflow;
using Torverex.Contracts.Internal.ShowManagement.Persistence;

namespace SympholightCore.ShowManagement.Persistence.WorkflowModel
{
    /// <summary>
    /// This is the persistent workflow model updater for version 9 to version 10.
    /// </summary>
    public sealed class PersistentWorkflowModelUpdater9To10 : IPersistentModelUpdater
    {
        /// <inheritdoc />
        public PersistentWorkflowModelUpdater9To10()
        {
        }

        /// <inheritdoc />
        public Type GetPersistentModelType()
        {
            return typeof(PersistentWorkflowModel);
        }

        /// <inheritdoc />
        public ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            // Only version 9 is accepted. Any other model is returned unchanged by UpdateModel.
            return new List<int> { 9 }.AsReadOnly();
        }

        /// <inheritdoc />
        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            var model = previousModel as PersistentWorkflowModel;
            if (model == null || previousModel.Version != 9)
            {
                return previousModel;
            }

            var updatedModel = model;
            updatedModel.Version = 10;

            IPersistentWorkflowContentUpdater contentUpdater = new PersistentWorkflowContentUpdater9To10();
            // Because the fields are passed by ref, any list the content updater assigns replaces
            // the one on the model.
            contentUpdater.UpdateContent(ref updatedModel.Blocks, ref updatedModel.Connections,
                ref updatedModel.SignalFlags);

            return updatedModel;
        }
    }
}
