/*
 * Synchronizes the static workflow schedule between cooperating instances.
 * CreateSynchronizationModel snapshots the StaticWorkflowScheduleModel as one block command per
 * schedule block, carrying the schedule instance the block is assigned to. Each block command is
 * followed by one port command per port of that block, carrying the port's NeedsSync flag. Every
 * command is stamped with this instance's InstanceUid and the current revision.
 * ProcessSynchronizationModel applies such a snapshot to the local model, and slave-list changes
 * are passed on to the current state.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.ENet.Protocol;
using Torverex.Sympholight.Engine.Management;
using log4net;
using SympholightCore.Cooperation.DataSynchronization.Handler.FeatureHandler;
using SympholightCore.Cooperation.DataSynchronization.Persistence;
using SympholightCore.Cooperation.Management;
using SympholightCore.Workflow.Engine;

namespace Sympholight.Core.Cooperation.DataSynchronization.Handler.FeatureHandler
{
    internal class WorkflowHandler : FeatureHandler
    {
        #region Implementation of FeatureHandler

        public override void OnStaticWorkflowScheduleModelSlaveListChanged(
            ListChangedEventArgs<Guid> eventArgs)
        {
            State?.OnStaticWorkflowScheduleModelSlaveListChanged(eventArgs);
        }

        /// <summary>
        /// The caller shares this model with the handler. Snapshots read from it, and received
        /// commands write into it directly.
        /// </summary>
        private readonly StaticWorkflowScheduleModel _staticWorkflowScheduleModel;

        public WorkflowHandler(CooperationManager cooperationManager,
                               FeatureHandlerType featureHandlerType,
                               StaticWorkflowScheduleModel model)
                : base(cooperationManager, featureHandlerType)
        {
            _staticWorkflowScheduleModel = model;
        }

        #endregion

        private readonly ILog _log =
            LogManager.GetLogger(typeof(WorkflowHandler));

        public override bool ProcessSynchronizationModel(
            PersistentSynchronizationModel model)
        {
            // Commands are applied in order as they are read, so a later failure returns false
            // while earlier changes stay in place.
            foreach (var persistentSynchronizationCommand in model.Commands)
            {
                if (persistentSynchronizationCommand is
                    PersistentStaticWorkflowSchedulerBlockChangedSynchronizationCommand
                        slaveActivChangedSyncCommand)
                {
                    try
                    {
                        // An unknown block id is skipped and the command still counts as handled.
                        // A block command fails only when the lookup or the assignment throws, and
                        // the exception is logged first.
                        if (_staticWorkflowScheduleModel
                                .GetScheduleBlockInfoByID(
                                    slaveActivChangedSyncCommand.BlockId,
                                    out ScheduleBlockInfo scheduleBlockInfo))
                        {
                            scheduleBlockInfo.StaticScheduleInstance =
                                slaveActivChangedSyncCommand
                                    .ScheduleInstanceId;
                        }

                        continue;
                    }
                    catch (Exception exception)
                    {
                        _log.Error("Exception: " + exception.Message +
                                   " (Update Runtime Data Port Value)");
                        return false;
                    }
                }

                if (persistentSynchronizationCommand is
                    PersistentStaticWorkflowSchedulerPortChangedSynchronizationCommand
                        scheduleHandlerPortChangedSyncCommand)
                {
                    // A port command takes effect only when both its block and its port exist;
                    // otherwise it is skipped without error. Port commands have no exception
                    // handling of their own.
                    if (_staticWorkflowScheduleModel.GetScheduleBlockInfoByID(
                                scheduleHandlerPortChangedSyncCommand.BlockId,
                                out ScheduleBlockInfo scheduleBlockInfo) &&
                        scheduleBlockInfo.GetPortInfoById(
                            scheduleHandlerPortChangedSyncCommand
                                .PortIdentifier,
                            out SchedulePortInfo portInfo))
                    {
                        portInfo.NeedsSync =
                            scheduleHandlerPortChangedSyncCommand.NeedsSync;
                    }

                    continue;
                }

                // A command of any other type rejects the whole model.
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

            // Example: block A with ports p1 and p2, plus block B with no ports, gives four
            // commands in the order A, A.p1, A.p2, B. An empty schedule gives an empty command
            // list. The order does not matter when processing, because each port command looks up
            // its block itself.
            foreach (ScheduleBlockInfo scheduleBlockInfo in
                     _staticWorkflowScheduleModel.ScheduleInfoBlocks.Values)
            {
                model.Commands.Add(
                    new
                        PersistentStaticWorkflowSchedulerBlockChangedSynchronizationCommand
                        {
                            Publisher =
                                    CooperationManager.InstanceUid,
                            Version = 0,
                            Timestamp =
                                    CooperationManager.CurrentRevision,
                            BlockId = scheduleBlockInfo.Id,
                            ScheduleInstanceId =
                                    scheduleBlockInfo.StaticScheduleInstance
                        });
                foreach (SchedulePortInfo portInfo in
                         scheduleBlockInfo.Ports.Values)
                {
                    model.Commands.Add(
                        new
                            PersistentStaticWorkflowSchedulerPortChangedSynchronizationCommand
                            {
                                Version = 0,
                                Publisher =
                                        CooperationManager.InstanceUid,
                                BlockId = scheduleBlockInfo.Id,
                                NeedsSync = portInfo.NeedsSync,
                                PortIdentifier = portInfo.ID,
                                Timestamp =
                                        CooperationManager.CurrentRevision
                            });
                }
            }

            return model;
        }
    }
}
