/*
 * Undoable command that sets a bus value through a BusPropertyProxy and then refreshes the
 * property grid accessor; execute applies the new value and undo the old one.
 */
using ActiproSoftware.Windows.Controls.PropertyGrid;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Sympholight.PropertyEditor.SystemModel.DataAccessors;
using Sympholight.Undo;
using SympholightCore.Topology;
using System;

namespace Sympholight.Editor.Undo
{
    public class BusDataAccessorCommand : AbstractCommand
    {
        protected BusPropertyProxy Proxy;
        protected object Value;
        protected object NewValue;
        protected PropertyDescriptorDataAccessor Accessor;

        public BusDataAccessorCommand(BusPropertyProxy proxy, object value, object newValue,
            PropertyDescriptorDataAccessor accessor,
            CommandManager.FocusDelegate focus) : base(focus)
        {
            Proxy = proxy;
            Value = value;
            NewValue = newValue;
            Accessor = accessor;
        }
        protected override void ExecuteCore()
        {
            // NewValue and Value are cast to BusValueAccessorSpec, so a value of another type
            // throws InvalidCastException here.
            Proxy.Value = (BusValueAccessorSpec)NewValue;
            // Refresh runs after every assignment so the grid reads the value just written.
            Accessor.Refresh(PropertyRefreshBehavior.PerformUpdate);
        }

        protected override void UnExecuteCore()
        {
            Proxy.Value = (BusValueAccessorSpec)Value;
            Accessor.Refresh(PropertyRefreshBehavior.PerformUpdate);
        }

        public override String GetUndoDescription()
        {
            return "Changing the Bus of a Device";
        }

        public override string GetRedoDescription()
        {
            return "Changing the Bus of a Device";
        }
    }
}
