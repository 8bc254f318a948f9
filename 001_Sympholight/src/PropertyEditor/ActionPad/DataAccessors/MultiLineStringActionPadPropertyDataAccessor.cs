namespace Sympholight.PropertyEditor.ActionPad.DataAccessors
{
    using System;
    using Sympholight.Commands;
    using Sympholight.PropertyEditor.ValueEditors.SimpleMultiLineTextEditor;
    using Torverex.Content.Model;


    /// <summary>
    /// A text property of an ActionPad control that holds several lines: edited in the multi-line
    /// text editor.
    /// </summary>
    public class MultiLineStringActionPadPropertyDataAccessor : ActionPadPropertyDataAccessor
    {
        public MultiLineStringActionPadPropertyDataAccessor(DesignTimeProperty target, string category, string templateKey, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus)
            : base(target, category, templateKey, undoRedoManager, focus)
        {
        }


        public override Type ValueType
        {
            get { return typeof(MultiLineString); }
        }

        protected override object ValueInternal
        {
            get { return new MultiLineString((string)base.ValueInternal); }
            set { base.ValueInternal = value is MultiLineString multiLine ? multiLine.Text : value; }
        }
    }
}
