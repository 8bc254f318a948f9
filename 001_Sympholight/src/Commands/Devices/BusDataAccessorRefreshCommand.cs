/*
 * Sets a bus property proxy to a new value or back to the earlier one, and after each change tells
 * the property grid accessor to reload its displayed values. ExecuteCore applies newValue, and
 * UnExecuteCore restores value.
 */
using System;
using ActiproSoftware.Windows.Controls.PropertyGrid;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Sympholight.PropertyEditor.SystemModel;
using Sympholight.PropertyEditor.SystemModel.DataAccessors;

namespace Sympholight.Commands.Devices
{
    public class BusDataAccessorRefreshCommand : AbstractCommand
    {
        public BusDataAccessorRefreshCommand(BusPropertyProxy proxy, Object value, Object newValue,
            PropertyDescriptorDataAccessor accessor, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            this._proxy = proxy;
            this._value = value;
            this._newValue = newValue;
            this._accessor = accessor;
        }

        public override string GetUndoDescription()
        {
            return "Undo changing bus settings";
        }

        public override string GetRedoDescription()
        {
            return "Redo changing bus settings";
        }

        protected override void ExecuteCore()
        {
            // Both stored values must be BusValueAccessorSpec instances; any other type makes this
            // cast throw InvalidCastException.
            this._proxy.Value = (BusValueAccessorSpec) this._newValue;
            // The reload comes after the proxy change, so the grid reads the value that was just
            // set.
            this._accessor.Refresh(PropertyRefreshBehavior.ReloadValues);
        }

        protected override void UnExecuteCore()
        {
            this._proxy.Value = (BusValueAccessorSpec) this._value;
            this._accessor.Refresh(PropertyRefreshBehavior.ReloadValues);
        }

        protected BusPropertyProxy _proxy;
        protected object _value;
        protected object _newValue;
        protected PropertyDescriptorDataAccessor _accessor;
    }
}
