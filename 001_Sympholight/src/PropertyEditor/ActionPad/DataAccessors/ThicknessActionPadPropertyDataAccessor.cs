namespace Sympholight.PropertyEditor.ActionPad.DataAccessors
{
    using System;
    using System.Globalization;
    using System.Linq;
    using Sympholight.Commands;
    using Torverex.Content.Model;
    using Torverex.Scripting.Compatibility;


    /// <summary>
    /// A margin of an ActionPad control: edited as its text "left;top;right;bottom"; a text that
    /// does not read as four numbers leaves the value as it is.
    /// </summary>
    public class ThicknessActionPadPropertyDataAccessor : ActionPadPropertyDataAccessor
    {
        public ThicknessActionPadPropertyDataAccessor(DesignTimeProperty target, string category, string templateKey, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus)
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
                double[] values = (value as string ?? string.Empty).Split(';')
                    .Select(p => double.TryParse(p.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : double.NaN).ToArray();
                if (values.Length == 4 && !values.Any(double.IsNaN))
                {
                    this.PropertyDescriptor.SetValue(this.Target, new Thickness2D(values[0], values[1], values[2], values[3]));
                }
            }
        }
    }
}
