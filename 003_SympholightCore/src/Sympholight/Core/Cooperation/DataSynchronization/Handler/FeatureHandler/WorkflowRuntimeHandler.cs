/*
 * Synchronizes the runtime data port values of a RuntimeWorkflowModel between cooperating
 * instances. CreateSynchronizationModel emits one command per data port of every block. Each
 * command holds the port's value as text, the block id and the port identifier, and is stamped
 * with this instance's InstanceUid and the current revision. ProcessSynchronizationModel parses
 * received text values back into the matching local ports. Ports that are not data ports are not
 * synchronized.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.EventArgs;
using log4net;
using SympholightCore.Cooperation.DataSynchronization.Handler.FeatureHandler;
using SympholightCore.Cooperation.DataSynchronization.Persistence;
using SympholightCore.Cooperation.Management;
using SympholightCore.Workflow.Engine;

namespace Sympholight.Core.Cooperation.DataSynchronization.Handler.FeatureHandler
{
    internal class WorkflowRuntimeHandler : FeatureHandler
    {
        #region Implementation of FeatureHandler

        public override void OnStaticWorkflowScheduleModelSlaveListChanged(
            ListChangedEventArgs<Guid> eventArgs)
        {
            State?.OnStaticWorkflowScheduleModelSlaveListChanged(eventArgs);
        }

        private readonly RuntimeWorkflowModel _runtimeWorkflowModel;

        public WorkflowRuntimeHandler(CooperationManager cooperationManager,
                                      FeatureHandlerType featureHandlerType,
                                      RuntimeWorkflowModel model)
                : base(cooperationManager, featureHandlerType)
        {
            _runtimeWorkflowModel = model;
        }

        #endregion

        /// <summary>
        /// The logger is static and protected, so all instances and any subclasses share it.
        /// </summary>
        protected static readonly ILog _log =
            LogManager.GetLogger(typeof(WorkflowRuntimeHandler));

        public override bool ProcessSynchronizationModel(
            PersistentSynchronizationModel model)
        {
            // This is stricter than WorkflowHandler: an unknown block or port fails the model
            // instead of being skipped. Commands are applied in order, so values parsed before a
            // failure stay changed.
            foreach (var persistentSynchronizationCommand in model.Commands)
            {
                if (persistentSynchronizationCommand is
                    PersistentWorkflowRuntimeDataPortChangedSynchronizationCommand
                        workflowRuntimeDataPortChangedSyncCommand)
                {
                    try
                    {
                        if (!_runtimeWorkflowModel.Blocks.TryGetValue(
                                    workflowRuntimeDataPortChangedSyncCommand
                                        .WorkflowRuntimeBlockId,
                                    out RuntimeBlock runtimeBlock))
                        {
                            return false;
                        }

                        // If the port exists but is not a RuntimeDataPort, the cast throws
                        // InvalidCastException, which the catch below logs and turns into false.
                        RuntimeDataPort dataPort =
                            (RuntimeDataPort)
                            runtimeBlock.GetPortByIdentifier(
                                workflowRuntimeDataPortChangedSyncCommand
                                    .WorkflowRuntimePortIdentifier);
                        if (dataPort == null)
                        {
                            return false;
                        }

                        // Any exception thrown here, including one from parsing the text, is
                        // logged and makes the whole model fail.
                        dataPort.ParseTextValue(
                            workflowRuntimeDataPortChangedSyncCommand
                                .NewValue);
                        continue;
                    }
                    catch (Exception exception)
                    {
                        _log.Error("Exception: " + exception.Message +
                                   " (Update Runtime Data Port Value)");
                        return false;
                    }
                }

                // A command of any type other than the data port command rejects the model.
                return false;
            }

            return true;
        }

        public override PersistentSynchronizationModel
            CreateSynchronizationModel()
        {
            PersistentSynchronizationModel model =
                new PersistentSynchronizationModel
                {
                    Commands =
                            new List<PersistentSynchronizationCommand>(),
                    Version = 0
                };

            foreach (RuntimeBlock runtimeBlock in
                     _runtimeWorkflowModel.Blocks.Values)
            {
                // Example: a block with one data port and one non-data port gives one command, and
                // a model with no blocks gives an empty command list.
                foreach (RuntimePort runtimePort in runtimeBlock.Ports)
                {
                    if (runtimePort is RuntimeDataPort dataPort)
                    {
                        model.Commands.Add(
                            new
                                PersistentWorkflowRuntimeDataPortChangedSynchronizationCommand
                                {
                                    NewValue = dataPort.GetTextValue(),
                                    Publisher =
                                            CooperationManager
                                                .InstanceUid,
                                    Version = 0,
                                    Timestamp =
                                            CooperationManager
                                                .CurrentRevision,
                                    WorkflowRuntimeBlockId =
                                            runtimeBlock.Id,
                                    WorkflowRuntimePortIdentifier =
                                            dataPort.Identifier
                                });
                    }
                }
            }

            return model;
        }
    }
}
