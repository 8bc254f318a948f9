namespace Sympholight.PropertyEditor.ActionPad.DataAccessors
{
    using System;
    using System.Windows.Media;
    using Sympholight.Commands;
    using Sympholight.Common.Utils;
    using Torverex.Content.Model;
    using Torverex.Scripting.Compatibility;


    /// <summary>
    /// A colour property of an ActionPad control: shown and edited as a screen colour.
    /// </summary>
    public class ProPhotoColorActionPadPropertyDataAccessor : ActionPadPropertyDataAccessor
    {
        public ProPhotoColorActionPadPropertyDataAccessor(DesignTimeProperty target, string category, string templateKey, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus)
            : base(target, category, templateKey, undoRedoManager, focus)
        {
        }


        public override Type ValueType
        {
            get { return typeof(Color); }
        }

        public override object Value
        {
            get
            {
                var color = this.PropertyDescriptor.GetValue(this.Target);
                return color == null ? (object)null : ((ProPhotoColor)color).ToColor();
            }
            set
            {
                this.PropertyDescriptor.SetValue(this.Target, value == null ? ProPhotoColors.Black : ProPhotoHelper.FromColor((Color)value));
            }
        }
    }
}
