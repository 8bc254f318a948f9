using Renbevel.Undo;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using RenbevelCore.Workflow.Model;
using System;
using System.Collections.Generic;

namespace Renbevel.Editor.Undo
{
    /// <summary>
    /// Command for removing an existing signal flag from a workflow model.
    /// </summary>
    public class RemoveSignalFlagCommand : AbstractCommand
    {
        private readonly DesignTimeWorkflowModel m_WorkflowModel;
        private readonly PersistentWorkflowSignalFlag m_PersistentSignalFlag;
        private readonly List<Tuple<Guid, PersistentWorkflowPort>> m_BlockAndPersistentPorts;
        private readonly bool m_DeleteSignalFlag;

        /// <summary>
        /// Constructor removing a signal flag from a port.
        /// </summary>
        public RemoveSignalFlagCommand(
            DesignTimeWorkflowModel model,
            DesignTimePort port,
            Guid signalFlagId,
            bool deleteSignalFlag,
            CommandManager.FocusDelegate focus) : base(focus) {

            #region Argument validation
            if (model == null) {
                throw new ArgumentNullException("model");
            }
            if (port == null) {
                throw new ArgumentNullException("port");
            }
            if (signalFlagId == Guid.Empty) {
                throw new ArgumentException("Signal flag ID may not be Guid.Empty", "signalFlagId");
            }
            #endregion

            // store state
            m_WorkflowModel = model;
            m_DeleteSignalFlag = deleteSignalFlag;
            m_PersistentSignalFlag = new PersistentWorkflowSignalFlag();
            var signalFlag = port.GetSignalFlag(signalFlagId);
            // The flag is saved at construction, so the command captures state from the moment it
            // is created, not when it runs.
            if (!signalFlag.SavePersistentSignalFlag(m_PersistentSignalFlag)) {
                throw new InvalidOperationException();
            }
            m_BlockAndPersistentPorts = new List<Tuple<Guid, PersistentWorkflowPort>>();
            // Deleting the flag drops it from every port, so all its ports are saved; otherwise
            // only the one port loses it.
            if (deleteSignalFlag) {
                // store all signalflags ports
                for (var i = 0; i < signalFlag.Ports.Count; i++) {
                    var pp = new PersistentWorkflowPort {
                        SignalFlags = new List<Guid>(),
                        Attributes = new List<PersistentWorkflowModelAttribute>(),
                    };
                    signalFlag.Ports[i].SavePersistentPort(pp);
                    m_BlockAndPersistentPorts.Add(new Tuple<Guid, PersistentWorkflowPort>(signalFlag.Ports[i].Owner.Id, pp));
                }
            }
            else {
                // store only the given port
                var pp = new PersistentWorkflowPort {
                    SignalFlags = new List<Guid>(),
                    Attributes = new List<PersistentWorkflowModelAttribute>(),
                };
                port.SavePersistentPort(pp);
                m_BlockAndPersistentPorts.Add(new Tuple<Guid, PersistentWorkflowPort>(port.Owner.Id, pp));
            }
        }

        /// <summary>
        /// Removes a signal flag.
        /// </summary>
        protected override void ExecuteCore() {
            if (m_DeleteSignalFlag) {
                m_WorkflowModel.RemoveSignalFlag(m_PersistentSignalFlag.Id);                
            }
            else {
                // Only one port is stored in this mode, so index 0 is that port.
                var port = this.FindPort(m_BlockAndPersistentPorts[0].Item1, m_BlockAndPersistentPorts[0].Item2.Identifier);
                port.RemoveSignalFlag(m_PersistentSignalFlag.Id);
            }
        }

        /// <summary>
        /// Restores a signal flag.
        /// </summary>
        protected override void UnExecuteCore() {
            // restore the signal flag data first.
            if (m_DeleteSignalFlag) {
                // The flag must exist again before ports are reloaded and connected to it.
                m_WorkflowModel.LoadPersistentSignalFlag(m_PersistentSignalFlag, new List<DesignTimePort>());
            }

            DesignTimePort targetPort = null;
            var sourcePorts = new List<DesignTimePort>();

            // read all ports belonging to the signalflag used to identify it.
            for (var i = 0; i < m_BlockAndPersistentPorts.Count; i++) {
                var port = this.FindPort(m_BlockAndPersistentPorts[i].Item1, m_BlockAndPersistentPorts[i].Item2.Identifier);
                // Each saved port is loaded once per undo; loading twice would duplicate it in its
                // block.
                port.LoadPersistentPort(m_BlockAndPersistentPorts[i].Item2);  // if ports were loaded multiple times, they would exist multiple times in the block after this call. It would entail clean-up code here.
                if (port.Direction == PortDirection.Input) {
                    targetPort = port;
                }
                else {
                    sourcePorts.Add(port);
                }
            }
            // The single input port is the target; every output port connects to it under the
            // saved flag ID.
            if (targetPort != null) {
                for (var i = 0; i < sourcePorts.Count; i++) {
                    targetPort.Connect(sourcePorts[i], m_PersistentSignalFlag.Id);
                }
            }
            else {
                // if there's no input port, all source ports belong to the same output port, and
                // the output port contains exactly one signalflag, which is compatible with every
                // port.
                targetPort = m_WorkflowModel.GetSignalFlag(m_PersistentSignalFlag.Id).OwningPort;
                for (var i = 0; i < sourcePorts.Count; i++) {
                    targetPort.Connect(sourcePorts[i], m_PersistentSignalFlag.Id);
                }
            }
        }

        /// <summary>
        /// Ports are looked up by block ID and identifier because the block and port objects may
        /// have been replaced since the save.
        /// </summary>
        private DesignTimePort FindPort(Guid blockId, string portIdentifier) {
            return m_WorkflowModel.FindBlockByBlockId(blockId).FindPortByIdentifier(portIdentifier);
        }
    }
}
