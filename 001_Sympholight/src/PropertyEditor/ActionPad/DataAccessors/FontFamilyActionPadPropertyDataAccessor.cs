namespace Sympholight.PropertyEditor.ActionPad.DataAccessors
{
    using System;
    using System.ComponentModel;
    using System.Windows.Media;
    using Sympholight.Commands;
    using Torverex.Content.Model;


    /// <summary>
    /// Shows a font property as a FontFamily, converting both ways with the converter supplied to
    /// the constructor.
    /// </summary>
    public class FontFamilyActionPadPropertyDataAccessor : ActionPadPropertyDataAccessor
    {
        private readonly TypeConverter _converter;
        private readonly DesignTimeProperty _property;


        public FontFamilyActionPadPropertyDataAccessor(DesignTimeProperty target, string category, string templateKey, TypeConverter converter, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus)
            : base(target, category, templateKey, undoRedoManager, focus)
        {
            this._converter = converter;
            this._property = target;
        }


        /// <summary>
        /// Gets an actual type of the <see cref="Value"/> property.
        /// </summary>
        public override Type ValueType
        {
            get { return typeof (FontFamily); }
        }

        /// <summary>
        /// Gets the type converter used for conversions.
        /// </summary>
        public override TypeConverter Converter
        {
            get { return this._converter; }
        }

        /// <summary>
        /// Gets or sets the value of the property for a specific <see cref="Target"/> object.
        /// </summary>
        public override object Value
        {
            get
            {
                // The grid is given a FontFamily built from the stored value, not the stored value
                // itself.
                return this.ConvertToFontFamily(this._property.Value);
            }
            set
            {
                // The edited value is converted back before it is written, and the write goes
                // through the descriptor so it can be recorded as an undoable change.
                this.PropertyDescriptor.SetValue(this.Target, this._converter.ConvertFrom(value));
            }
        }


        private FontFamily ConvertToFontFamily(object value)
        {
            // Assumes the converter returns a FontFamily or null; any other result throws an
            // invalid cast.
            return (FontFamily)this._converter.ConvertTo(value, typeof(FontFamily));
        }
    }
}
