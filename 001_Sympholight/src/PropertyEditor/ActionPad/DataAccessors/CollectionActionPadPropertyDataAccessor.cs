namespace Sympholight.PropertyEditor.ActionPad.DataAccessors
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Sympholight.Commands;
    using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
    using Torverex.Content.Model;


    /// <summary>
    /// Shows a collection-typed property as strings through a supplied converter and turns a picked
    /// string back through the same converter.
    /// </summary>
    public class CollectionActionPadPropertyDataAccessor : ActionPadPropertyDataAccessor
    {
        private readonly TypeConverter _converter;
        private readonly DesignTimeProperty _property;
        private readonly bool _mergable;


        public CollectionActionPadPropertyDataAccessor(DesignTimeProperty target, string category, string templateKey, TypeConverter converter, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus)
            : base(target, category, templateKey, undoRedoManager, focus)
        {
            this._converter = converter;
            this._property = target;
            // Always false, so this accessor is never merged across several selected objects.
            this._mergable = false;
        }


        /// <summary>
        /// Gets the type converter used for conversions.
        /// </summary>
        public override TypeConverter Converter
        {
            get { return this._converter; }
        }

        /// <summary>
        /// Gets a value indicating whether the data accessor supports multiple targets.
        /// </summary>
        public override bool IsMergable
        {
            get { return this._mergable; }
        }

        /// <summary>
        /// Gets a value indicating whether the property value is limited to only standard values.
        /// </summary>
        public override bool IsLimitedToStandardValues
        {
            // The public flag lets other text be typed, while the internal flag below stays true;
            // the two are meant to differ.
            get { return false; }
        }

        /// <summary>
        /// Gets the collection of standard values provided by the converter.
        /// </summary>
        public override IEnumerable StandardValues
        {
            get { return this._converter.GetStandardValues(); }
        }

        /// <summary>
        /// Gets or sets the value of the property for a specific <see cref="Target"/> object.
        /// </summary>
        public override object Value
        {
            get
            {
                // The grid gets the converter's string form of the stored value, not the value
                // itself.
                return this.ConvertToString(this._property.Value);
            }
            set
            {
                // The write goes through the property descriptor, so it is recorded as an undoable
                // change when the target is a design-time property.
                this.PropertyDescriptor.SetValue(this.Target, this._converter.ConvertFrom(value));
            }
        }

        /// <summary>
        /// Gets an actual type of the <see cref="Value"/> property.
        /// </summary>
        public override Type ValueType
        {
            get { return typeof (IEnumerable<string>); }
        }

        /// <summary>
        /// Gets a value indicating whether the property value is limited to only standard values.
        /// </summary>
        protected override bool IsLimitedToStandardValuesInternal
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the collection of standard values provided by the converter.
        /// </summary>
        protected override IEnumerable StandardValuesInternal
        {
            get { return this._converter.GetStandardValues(); }
        }


        protected override string ConvertToString(object value)
        {
            // Assumes the converter returns a string or null; any other result throws an invalid
            // cast.
            return (string)this._converter.ConvertTo(value, typeof(string));
        }
    }
}
