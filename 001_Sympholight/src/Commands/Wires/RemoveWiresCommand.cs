using System;
using System.Collections.Generic;
using Torverex.Devices.Arrangement;
using Sympholight.Editor.AddressMapping;

namespace Sympholight.Commands.Wires
{
    /// <summary>
    /// Removes the wires coming into and leaving the given devices; undo wires them again as they
    /// were, in the layouts of their chains.
    /// </summary>
    public class RemoveWiresCommand : AbstractCommand
    {
        private readonly List<Guid> _devices;
        private readonly WireModel _wireModel;
        private readonly List<Tuple<Guid, Guid, Layout>> _removedWires = new List<Tuple<Guid, Guid, Layout>>();

        public RemoveWiresCommand(IEnumerable<Guid> devices, WireModel wireModel, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _devices = new List<Guid>(devices);
            _wireModel = wireModel;
        }

        protected override void ExecuteCore()
        {
            _removedWires.Clear();
            _wireModel.BeginUpdate();
            try
            {
                foreach (var device in _devices)
                {
                    Record(_wireModel.GetWireFromTarget(device));
                    Record(_wireModel.GetWireFromSource(device));
                    _wireModel.ClearAllWireConnections(device);
                }
            }
            finally
            {
                _wireModel.EndUpdate();
            }
        }

        protected override void UnExecuteCore()
        {
            _wireModel.BeginUpdate();
            try
            {
                foreach (var wire in _removedWires)
                {
                    _wireModel.Connect(wire.Item1, wire.Item2, wire.Item3);
                }
            }
            finally
            {
                _wireModel.EndUpdate();
            }
        }

        private void Record(Wire wire)
        {
            if (wire != null && !_removedWires.Exists(w => w.Item1 == wire.SourceID && w.Item2 == wire.TargetID))
            {
                _removedWires.Add(Tuple.Create(wire.SourceID, wire.TargetID, wire.Chain?.Layout));
            }
        }
    }
}
