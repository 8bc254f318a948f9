/*
 * Clears incoming connections of devices and external links as an undoable command. The wire
 * model's WiresChanged events are captured during the batch so the same source and target pairs
 * can be reconnected on undo. The layout used for reconnecting is chosen once in the constructor
 * and stored as an ID plus its model. It is resolved again on undo.
 */
using Sympholight.Editor;
using AddressMapping = Sympholight.Editor.AddressMapping;
using Sympholight.Commands;
using Torverex.Devices.Arrangement;
using System;
using System.Collections.Generic;

namespace Sympholight.Commands.Wires
{
    /// <summary>
    /// Describes a command that, when executed, removes all incoming wires and allows undo or redo the command
    /// </summary>
    /// <seealso cref="Sympholight.Undo.AbstractCommand" />
    public class RemoveIncomingWire : AbstractCommand
    {
        private readonly List<Guid> devices;
        private readonly List<Guid> externalLinkes;
        private readonly AddressEditor editor;
        private readonly AddressMapping.WireModel wireModel;
        private readonly Guid layoutID;
        private readonly LayoutModel layoutModel;
        List<AddressMapping.Wire> recordedWires;

        /// <summary>
        /// Convenience overload with no external links.
        /// </summary>
        public RemoveIncomingWire(List<Guid> devices, AddressEditor editor, AddressMapping.WireModel wireModel, CommandManager.FocusDelegate focus)
            : this(devices, new List<Guid>(), editor, wireModel, focus)
        {
        }

        public RemoveIncomingWire(List<Guid> devices, List<Guid> externalLinkes, AddressEditor editor, AddressMapping.WireModel wireModel, CommandManager.FocusDelegate focus) : base(focus)
        {
            this.devices = devices;
            this.externalLinkes = externalLinkes;
            this.editor = editor;
            this.wireModel = wireModel;
            Layout layout = null;

            // The layout comes from the chain of the first device's wire, checking the target side
            // first and then the source side. If the list is empty or that device has no wire, the
            // editor's current layout is used instead.
            if (devices != null && devices.Count > 0)
            {
                var wire = wireModel.GetWireFromTarget(devices[0]) ?? wireModel.GetWireFromSource(devices[0]);
                if (wire != null)
                {
                    layout = wire.Chain.Layout;
                }
            }
            if (layout == null)
                layout = editor.LayoutEditor.CurrentLayout;

            this.layoutID = layout.ID;
            this.layoutModel = layout.Model;
        }
        #region Undo Methods

        protected override void ExecuteCore()
        {
            recordedWires = new List<AddressMapping.Wire>();
            // Each execute starts a fresh recording. Undo replays whatever the latest execute
            // captured.
            wireModel.WiresChanged += RecordWires;

            editor.SetBatchUpdate(true);

            for (int i = 0; i < externalLinkes.Count; i++)
            {
                var item = externalLinkes[i];
                editor.ClearIncomingConnections(item);
            }

            for (int i = 0; i < devices.Count; i++)
            {
                var item = devices[i];
                editor.ClearIncomingConnections(item);
            }

            // The handler is removed only after the batch is closed, so wire events raised when
            // the batch ends are also recorded.
            editor.SetBatchUpdate();
            wireModel.WiresChanged -= RecordWires;
        }

        private void RecordWires(object sender, AddressMapping.WireEventArgs e)
        {
            // Collects the wires that each WiresChanged event reports in NewWires.
            recordedWires.AddRange(e.NewWires);
        }

        /// <summary>
        /// Reconnects each recorded wire's source to its target inside one batch, using the layout
        /// resolved by the stored ID.
        /// </summary>
        protected override void UnExecuteCore()
        {
            Layout layout = layoutModel.GetLayout(layoutID);
            editor.SetBatchUpdate(true);
            for (int i = 0; i < recordedWires.Count; i++)
            {
                var wire = recordedWires[i];
                editor.Connect(wire.SourceID, wire.TargetID, layout);
            }
            editor.SetBatchUpdate();
        }

        #endregion Undo Methods
    }
}
