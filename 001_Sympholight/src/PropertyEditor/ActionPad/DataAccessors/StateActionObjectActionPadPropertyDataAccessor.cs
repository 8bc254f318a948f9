namespace Sympholight.PropertyEditor.ActionPad.DataAccessors
{
    using System;
    using Sympholight.Commands;
    using Torverex.Content.ActionPad.Controls.Data;
    using Torverex.Content.Model;


    /// <summary>
    /// The state condition of an ActionPad toggle button: chosen in the state dialog that the grid
    /// control opens, shown as its text.
    /// </summary>
    public class StateActionObjectActionPadPropertyDataAccessor : ActionPadPropertyDataAccessor
    {
        public StateActionObjectActionPadPropertyDataAccessor(DesignTimeProperty target, string category, string templateKey, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus)
            : base(target, category, templateKey, undoRedoManager, focus)
        {
        }


        public override Type ValueType
        {
            get { return typeof(StateActionObject); }
        }
    }
}
