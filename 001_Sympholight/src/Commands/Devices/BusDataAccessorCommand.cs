using ActiproSoftware.Windows.Controls.PropertyGrid;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Sympholight.PropertyEditor.SystemModel;
using Sympholight.PropertyEditor.SystemModel.DataAccessors;

namespace Sympholight.Commands.Devices
{
    /// <summary>
    /// Changes the value of a bus property proxy.
    /// </summary>
    /// <seealso cref="Sympholight.Commands.AbstractCommand" />
    public class BusDataAccessorCommand : AbstractCommand
    {
        /// <summary>
        /// The proxy
        /// </summary>
        protected BusPropertyProxy _proxy;

        /// <summary>
        /// The value
        /// </summary>
        protected object _value;

        /// <summary>
        /// The new value
        /// </summary>
        protected object _newValue;

        /// <summary>
        /// The accessor
        /// </summary>
        protected PropertyDescriptorDataAccessor _accessor;

        /// <summary>
        /// Initializes a new instance of the <see cref="BusDataAccessorCommand"/> class.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="value">The value.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="accessor">The accessor.</param>
        /// <param name="focus">The focus.</param>
        public BusDataAccessorCommand(BusPropertyProxy proxy, object value, object newValue, 
            PropertyDescriptorDataAccessor accessor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            // Both values are stored as object and cast when applied, so each must be a
            // BusValueAccessorSpec or Execute and Undo throw InvalidCastException.
            _proxy = proxy;
            _value = value;
            _newValue = newValue;
            _accessor = accessor;
        }

        /// <summary>
        /// Gets the undo description.
        /// </summary>
        public override string GetUndoDescription()
        {
            // Undo and redo share the same label.
            return @"Change Modulator";
        }

        /// <summary>
        /// Gets the redo description.
        /// </summary>
        public override string GetRedoDescription()
        {
            return @"Change Modulator";
        }

        /// <summary>
        /// Performs the custom actions that must be made when the command is executed.
        /// </summary>
        protected override void ExecuteCore()
        {
            _proxy.Value = (BusValueAccessorSpec) _newValue;
            // A full refresh makes the property grid show the new value.
            _accessor.Refresh(PropertyRefreshBehavior.Full);
        }

        /// <summary>
        /// Performs the custom actions that must be made when the command is unexecuted.
        /// </summary>
        protected override void UnExecuteCore()
        {
            // Undo writes back the value captured at construction, not a value read from the
            // proxy.
            _proxy.Value = (BusValueAccessorSpec) _value;
            _accessor.Refresh(PropertyRefreshBehavior.Full);
        }
    }
}
