/*
 * Wraps a design-time infrared block for editing in a view. The constructor copies the block's
 * command-to-port map into the editable Ports collection and subscribes to the block's
 * configuration-mode infrared event. Incoming commands are passed on through
 * InfraredCommandReceived only while the block's configuration-mode property is true. Changes to
 * Ports reach the block only when RecordCurrentState packs them into a
 * SetGlassTouchInfraredPortsCommand and records it with the undo/redo manager. Dispose removes the
 * event subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ActiproSoftware.Windows;
using Sympholight.Commands;
using Sympholight.Commands.Workflow;
using SympholightCore.Workflow.Blocks.Endpoints.Engine;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.ViewModel
{
    sealed class GlassTouchInfraredDesignTimeViewModel : IDisposable
    {
        private readonly GlassTouchInfraredDesignTimeBlock _block;
        private readonly CommandManager.FocusDelegate _focus;
        private readonly CommandManager _undoRedoManager;
        private readonly IDesignTimeWorkflowModel _designTimeWorkflowModel;
        private bool disposedValue;

        public GlassTouchInfraredDesignTimeViewModel(GlassTouchInfraredDesignTimeBlock block, CommandManager.FocusDelegate focus, CommandManager undoRedoManager, IDesignTimeWorkflowModel designTimeWorkflowModel)
        {
            _block = block;
            _focus = focus;
            _undoRedoManager = undoRedoManager;
            _designTimeWorkflowModel = designTimeWorkflowModel;
            // The block keeps a reference to this view model through this handler until Dispose
            // removes it.
            _block.InfraredCommandReceivedInConfigurationMode += BlockOnInfraredCommandReceivedInConfigurationMode;
            _ports = new DeferrableObservableCollection<InfraredPort>();
            // Ports follows the enumeration order of CommandToPortMap, with one port per entry
            // holding the device code, the command and the mapped port's display name.
            foreach (var keyValuePair in _block.CommandToPortMap)
            {
                Ports.Add(new InfraredPort(keyValuePair.Key.DeviceCode, keyValuePair.Key.Command, keyValuePair.Value.DisplayName));
            }
        }

        public bool ConfigurationModeActive
        {
            // There is no local cache, so this always shows the block's current property value.
            get
            {
                return _block.GetPropertyValue(GlassTouchInfraredBlock.ConfigurationModeEnabled);
            }
            set
            {
                _block.SetPropertyValue(GlassTouchInfraredBlock.ConfigurationModeEnabled, value);
            }
        }

        private readonly ObservableCollection<InfraredPort> _ports;
        public ObservableCollection<InfraredPort> Ports
        {
            get
            {
                return _ports;
            }
        }

        public event EventHandler<InfraredReceivedEventArgs> InfraredCommandReceived;

        public void RecordCurrentState()
        {
            // The list is built in Ports order, and each port is turned back into a device and
            // command pair with its name. Entries are passed on as they are, without filtering.
            List<Tuple<InfraredCommand, string>> newCommandList = new List<Tuple<InfraredCommand, string>>();
            for (int i = 0; i < Ports.Count; i++)
            {
                var port = Ports[i];
                var cmd = new InfraredCommand(port.Device, port.Command);
                newCommandList.Add(new Tuple<InfraredCommand, string>(cmd, port.PortName));
            }

            // The command gets the block Id and the workflow model rather than the block itself,
            // plus the focus delegate.
            var command = new SetGlassTouchInfraredPortsCommand(_designTimeWorkflowModel, _block.Id, newCommandList, _focus);
            _undoRedoManager.RecordCommand(command);
        }

        private void BlockOnInfraredCommandReceivedInConfigurationMode(object sender, InfraredReceivedEventArgs e)
        {
            // The property is read again when each event arrives, so commands received after
            // configuration mode is switched off are dropped.
            if (ConfigurationModeActive)
            {
                InfraredCommandReceived?.Invoke(this, e);
            }
        }

        public void Dispose()
        {
            if (!disposedValue)
            {
                // The flag is set first, so a second Dispose call does nothing and the handler is
                // never removed twice.
                disposedValue = true;
                _block.InfraredCommandReceivedInConfigurationMode -= BlockOnInfraredCommandReceivedInConfigurationMode;
            }
        }
    }
}
