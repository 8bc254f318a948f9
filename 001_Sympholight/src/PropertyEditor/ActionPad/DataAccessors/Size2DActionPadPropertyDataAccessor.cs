namespace Sympholight.PropertyEditor.ActionPad.DataAccessors
{
    using System;
    using System.Globalization;
    using Sympholight.Commands;
    using Torverex.Content.Model;
    using Torverex.Scripting.Compatibility;


    /// <summary>
    /// A position or size of an ActionPad control: edited as its text "width;height" (whole
    /// pixels); a text that does not read as two numbers leaves the value as it is.
    /// </summary>
    public class Size2DActionPadPropertyDataAccessor : ActionPadPropertyDataAccessor
    {
        public Size2DActionPadPropertyDataAccessor(DesignTimeProperty target, string category, string templateKey, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus)
            : base(target, category, templateKey, undoRedoManager, focus)
        {
        }


        public override Type ValueType
        {
            get { return typeof(string); }
        }

        public override object Value
        {
            get { return this.Property.Value?.ToString(); }
            set
            {
                string[] parts = (value as string ?? string.Empty).Split(';');
                if (parts.Length == 2
                    && int.TryParse(parts[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int width)
                    && int.TryParse(parts[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int height))
                {
                    this.PropertyDescriptor.SetValue(this.Target, new Size2D(width, height));
                }
            }
        }
    }
}
