using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using ActiproSoftware.Windows.Controls.PropertyGrid;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.Devices;
using Sympholight.Commands;

namespace Sympholight.PropertyEditor.SystemModel.DataAccessors
{
    /// <summary>
    /// A PropertyDataAccessor for Device Configuration Properties.
    /// </summary>
    public class DeviceConfigurationPropertyDataAccessor<TValueType> : PropertyDescriptorDataAccessor
    {
        /// <summary>
        /// The Changed subscription on this configuration is never removed by this class.
        /// </summary>
        private readonly IDeviceConfiguration _deviceConfiguration;
        private readonly PropertyDescriptor<TValueType> _descriptor;
        private readonly TypeConverter _converter;
        /// <summary>
        /// Null means read-only is decided by CanWrite on the configuration; a set value overrides
        /// it.
        /// </summary>
        private readonly bool? _isReadOnly;
        private bool _isVisible;
        private readonly string _category;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceConfigurationPropertyDataAccessor{TValueType}"/> class.
        /// </summary>
        /// <param name="deviceConfiguration">The device configuration.</param>
        /// <param name="descriptor">The descriptor.</param>
        /// <param name="undoRedoManager">The undo redo manager.</param>
        /// <param name="setFocus">The set focus.</param>
        /// <param name="category"> The category of this value. </param>
        /// <param name="converter">The converter.</param>
        /// <param name="isReadOnly">if set to <c>true</c> [is read only].</param>
        public DeviceConfigurationPropertyDataAccessor(IDeviceConfiguration deviceConfiguration,
                                                       PropertyDescriptor<TValueType> descriptor, ICommandManager undoRedoManager,
                                                       CommandManager.FocusDelegate setFocus, string category = null, TypeConverter converter = null,
                                                       bool? isReadOnly = null)
            : base(new DeviceConfigurationPropertyProxy<TValueType>(deviceConfiguration, descriptor),
                   new DeviceConfigurationPropertyDescriptor<TValueType>(
                       TypeDescriptor.GetProperties(typeof(DeviceConfigurationPropertyProxy<TValueType>))[0], deviceConfiguration, descriptor,
                       undoRedoManager, setFocus))
        {
            _deviceConfiguration = deviceConfiguration;
            _descriptor = descriptor;
            _category = category;
            _converter = converter;
            IsVisible = true;
            _isReadOnly = isReadOnly;
            // External changes to this property, including undo and redo, trigger a refresh
            // through AttributeChanged.
            deviceConfiguration.Changed += AttributeChanged;
        }

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisible
        {
            get => _isVisible;

            set => _isVisible = value;
        }

        /// <summary>
        /// Actipro value, if this accessor should be expanded by default.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is expanded; otherwise, <c>false</c>.
        /// </value>
        public bool IsExpanded => false;

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public override string DisplayName => _descriptor.Identifier;

        /// <summary>
        /// Gets a value indicating whether this instance is mergable.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is mergable; otherwise, <c>false</c>.
        /// </value>
        public override bool IsMergable => true;
      
        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is read only; otherwise, <c>false</c>.
        /// </value>
        public override bool IsReadOnly =>
            _isReadOnly != null ? _isReadOnly.Value : _deviceConfiguration.CanWrite(_descriptor) == false;

        /// <summary>
        /// Gets the category.
        /// </summary>
        /// <value>
        /// The category.
        /// </value>
        public override string Category => _category;

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public override string Description => _descriptor.Description ?? base.Description;

        // Allow converters

        /// <summary>
        /// Gets the Converter.
        /// </summary>
        /// <value>
        /// The Converter.
        /// </value>
        public override TypeConverter Converter => _converter ?? base.Converter;

        /// <summary>
        /// Gets or sets the value. Floating point values are rounded to four digits.
        /// </summary>
        /// <value>
        /// The value internal.
        /// </value>
        protected override object ValueInternal
        {
            get
            {
                // Display rounding only, for example 0.123456 shows as 0.1235; the stored value
                // keeps its precision.
                if (base.ValueInternal is double)
                {
                    return Math.Round((double) base.ValueInternal, 4);
                }
               
                if (base.ValueInternal is float)
                {
                    // Math.Round has no float overload, so the value is widened to double and
                    // narrowed back to float.
                    return (float) Math.Round((float) base.ValueInternal, 4);
                }
               
                // Vectors are rounded per component to four digits, matching the scalar cases.
                if (base.ValueInternal is Vector)
                {
                    var vec = (Vector) base.ValueInternal;
                    return new Vector(Math.Round(vec.X, 4), Math.Round(vec.Y, 4));
                }
                
                // Floating and vector values return before this line, so the converter applies
                // only to other types.
                return _converter == null ? base.ValueInternal : _converter.ConvertTo(null, null, base.ValueInternal, typeof(string));
            }

            // A string from the editor is parsed with the invariant culture, so the decimal
            // separator does not depend on the user's locale.
            set => base.ValueInternal = _converter != null ? _converter.ConvertFrom(this, CultureInfo.InvariantCulture, value) : value;
        }

        /// <summary>
        /// Attributes the value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data holding the changed descriptor.</param>
        private void AttributeChanged(object sender, ValueEventArgs<PropertyDescriptorBase> e)
        {
            // Reference comparison against this accessor's descriptor, so changes to other
            // properties of the same configuration are ignored.
            if (e.Value == _descriptor)
            {
                Refresh(PropertyRefreshBehavior.Value);
            }
        }

        #endregion
    }
}
