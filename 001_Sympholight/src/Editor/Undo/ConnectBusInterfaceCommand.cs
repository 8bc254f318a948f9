/*
 * Undoable command that sets the bus role of one bus interface, saving the prior role on each
 * execute so undo can put it back.
 */
using Sympholight.Undo;
using SympholightCore.Topology;

namespace Sympholight.Editor.Undo
{
    public class ConnectBusInterfaceCommand : AbstractCommand
    {
        /// <summary>
        /// Kept by reference, so undo and redo act on the very object given to the constructor.
        /// </summary>
        private readonly BusInterface _busInterface;
        private readonly BusRole _busConnection;

        private BusRole _oldConnection;

        public ConnectBusInterfaceCommand(BusInterface busInterface, BusRole role, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _busInterface = busInterface;
            _busConnection = role;
        }


        protected override void ExecuteCore()
        {
            // Read on every execute, so a redo records the role present at that time.
            _oldConnection = _busInterface.BusConnection;
            _busInterface.BusConnection = _busConnection;
        }

        protected override void UnExecuteCore()
        {
            _busInterface.BusConnection = _oldConnection;
        }

        public override string GetUndoDescription()
        {
            return "Connecting a Device to a Bus";
        }

        public override string GetRedoDescription()
        {
            return "Connecting a Device to a Bus";
        }
    }
}
