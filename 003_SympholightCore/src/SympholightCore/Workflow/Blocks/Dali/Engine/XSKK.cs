/*
 * Turns design-time DALI group blocks into runtime blocks and queues group commands for them. The
 * factory finds the design-time block by id in the workflow model from its constructor, reads the
 * group id from its target, and builds a DaliGroupRuntimeBlock. It passes along the devices
 * manager and the external DALI manager it was built with. The queue keeps command/action-type
 * pairs and hands them back first in, first out.
 */
using Torverex.Dali;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using SympholightCore.DaliSL;
using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Dali.Engine
{
    internal sealed class DaliGroupRuntimeBlockFactory : RuntimeBlockFactory
    {
        private readonly IDevicesManager devicesManager;
        private readonly IDesignTimeWorkflowModel workflowModel;
        private readonly ExternalDaliManager externDaliMgr;

        public DaliGroupRuntimeBlockFactory(IDevicesManager devicesManager, IDesignTimeWorkflowModel workflowModel, ExternalDaliManager externDaliMgr)
            : base(WorkflowBlockType.DaliGroup)
        {
            // Null arguments are rejected here, so CreateRuntimeBlock uses the fields without
            // checks.
            if (devicesManager == null)
            {
                throw new ArgumentNullException("devicesManager");
            }
            if (workflowModel == null)
            {
                throw new ArgumentNullException("workflowModel");
            }
            if (externDaliMgr == null)
            {
                throw new ArgumentNullException("externDaliMgr");
            }

            this.devicesManager = devicesManager;
            this.workflowModel = workflowModel;
            this.externDaliMgr = externDaliMgr;
        }

        internal override RuntimeBlock CreateRuntimeBlock(
            RuntimeWorkflowModel workflowModel,
            INotifyInitialized initializer,
            Guid blockId,
            object designTimeOptions,
            WorkflowScheduleModes scheduleMode,
            Guid scheduleId)
        {
            DaliGroupRuntimeBlock block = null;

            // The lookup uses the design-time model held in the field, not the runtime model
            // parameter of the same name.
            DesignTimeWorkflowBlock backBlock = this.workflowModel.FindBlockByBlockId(blockId);
            var blockDt = backBlock as Workflow.Blocks.Dali.Model.DaliGroupDesignTimeWorkflowBlock;
            if (blockDt != null)
            {
                // A null or empty TargetId gives Guid.Empty. Any other value is parsed by the Guid
                // constructor, which throws on text that is not a valid Guid.
                Guid groupId = string.IsNullOrEmpty(blockDt.TargetId) ? Guid.Empty : new Guid(blockDt.TargetId);
                block = new DaliGroupRuntimeBlock(workflowModel, initializer, this.devicesManager, this.externDaliMgr, blockId, designTimeOptions, scheduleMode, scheduleId, groupId);
            }
            // Stays null when the id matches no block or a block of another type.
            return block;
        }
    }

    internal class DaliGroupRuntimeQueue
    {
        private bool compressListByActionType;
        private readonly List<DaliGroupActionModel> commands = new List<DaliGroupActionModel>();

        public int Count
        {
            get { return commands.Count; }
        }

        public bool CompressListByActionType
        {
            get { return compressListByActionType; }
            set { compressListByActionType = value; }
        }

        public void Add(DaliGroupBlockActionType cmdType, DaliInstantGroupCommand cmd)
        {
            // When compression is off, None commands are dropped and any queued commands of the
            // same type are replaced. Example: queue [A, B] plus a new A gives [B, A]. When it is
            // on, every command is appended.
            if (!compressListByActionType)
            {
                if (cmdType == DaliGroupBlockActionType.None) return;
                RemoveCmdByActionType(cmdType);
            }
            commands.Add(new DaliGroupActionModel(cmdType, cmd));
        }

        public DaliGroupActionModel Pop()
        {
            // An empty queue returns null rather than throwing.
            if (commands.Count == 0) return null;
            DaliGroupActionModel cmd = commands[0];
            commands.RemoveAt(0);
            return cmd;
        }

        private void RemoveCmdByActionType(DaliGroupBlockActionType cmdType2)
        {
            commands.RemoveAll(x => x.ActionType == cmdType2);
        }

        internal class DaliGroupActionModel
        {
            public readonly DaliGroupBlockActionType ActionType;
            public readonly DaliInstantGroupCommand Command;

            public DaliGroupActionModel(DaliGroupBlockActionType cmdType, DaliInstantGroupCommand cmd)
            {
                ActionType = cmdType;
                Command = cmd;
            }
        }
    }
}
