/*
 * Binds one device property to a property-grid row, using the caller's display name, category,
 * description, merge flag and optional converter in place of the descriptor's own. Reads round
 * floating-point values to three decimal places or convert other values to text. Writes never
 * touch the property directly; when the target implements IAttributeAccessorBase, they become a
 * ChangeAttributeCommand recorded on the undo manager. The second constructor takes an explicit
 * read-only flag and converter but no focus delegate, leaving SetFocus null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Log4NetLogger = log4net.LogManager;
using Sympholight.Commands;
using Sympholight.Commands.Devices;

namespace Sympholight.PropertyEditor.SystemModel.DataAccessors
{
    public class DevicePropertyDataAccessor : PropertyDescriptorDataAccessor
    {
        private readonly TypeConverter _converter;

        private readonly String _displayName;

        protected readonly IAttributeAccessorBase AttributeAccessor;

        protected readonly ICommandManager UndoRedoManager;

        protected readonly CommandManager.FocusDelegate SetFocus;

        #region Constructors.

        public DevicePropertyDataAccessor(object target, PropertyDescriptor desc, String category, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus, String displayName, bool isMergeable = true, String description = null) : base(target, desc)
        {
            _category = category;
            UndoRedoManager = undoRedoManager;
            SetFocus = focus;
            _displayName = displayName;
            _isMergeable = isMergeable;
            // In this constructor the read-only state comes from the underlying descriptor.
            IsReadOnly = base.IsReadOnly;
            _description = description;

            // This is null when the target is not an attribute accessor.
            AttributeAccessor = target as IAttributeAccessorBase;
            IsVisible = true;
        }

        public DevicePropertyDataAccessor(object target, PropertyDescriptor desc, String category,
            ICommandManager undoRedoManager, String displayName, bool isMergable, bool isReadonly, TypeConverter converter, String description = null) : base(target, desc)
        {
            _category = category;
            UndoRedoManager = undoRedoManager;
            _displayName = displayName;
            _isMergeable = isMergable;
            _converter = converter;
            IsReadOnly = isReadonly;
            _description = description;

            AttributeAccessor = target as IAttributeAccessorBase;
            IsVisible = true;
        }

        #endregion

        #region Public Properties.

        private bool _isVisible;

        public bool IsVisible { get { return _isVisible; } set { _isVisible = value; } }

        // Used to set the initial expand/collapse state for rows in property gridview
        public bool IsExpanded { get { return false; } }

        public override string DisplayName
        {
            get
            {
                // A null display name falls back to the descriptor's own, whereas
                // ValueNameInternal below returns the raw field without this fallback.
                if (_displayName != null)
                {
                    return _displayName;
                }

                return base.DisplayName;
            }
        }

        private readonly String _category;

        public override string Category { get { return _category; } }

        public override TypeConverter Converter
        {
            get
            {
                if (_converter != null)
                {
                    return _converter;
                }

                return base.Converter;
            }
        }

        private readonly bool _isMergeable;

        public override bool IsMergable { get { return _isMergeable; } }

        public override bool IsReadOnly { get; }

        private readonly String _description;

        public override string Description { get { return _description; } }

        protected override string ValueNameInternal { get { return _displayName; } }

        protected override Type ValueTypeInternal
        {
            get
            {
                // A type-changing converter decides the value type through its outbound type. A
                // string type with more than one standard value is reported as
                // IEnumerable<string>: with three standard values the row gets
                // IEnumerable<string>, while with one it stays string. GetStandardValues returns
                // null on a plain TypeConverter, which makes the comparison false.
                ITypeChangingConverter typeChangingConverter = _converter as ITypeChangingConverter;
                if (typeChangingConverter != null)
                {
                    if (typeChangingConverter.GetOutboundType() == typeof(string) && Converter?.GetStandardValues()?.Count > 1)
                    {
                        return typeof(IEnumerable<string>);
                    }

                    return typeChangingConverter.GetOutboundType();
                }

                if (base.ValueTypeInternal == typeof(string) && Converter?.GetStandardValues()?.Count > 1)
                {
                    return typeof(IEnumerable<string>);
                }

                return base.ValueTypeInternal;
            }
        }

        protected override object ValueInternal
        {
            get
            {
                // Rounding comes before the converter, so double, float and Vector values never
                // reach it; for example, 2.34567 is returned as 2.346.
                if(base.ValueInternal != null && base.ValueInternal is double)
                {
                    return Math.Round((double)base.ValueInternal, 3);

                }
                if (base.ValueInternal != null && base.ValueInternal is float)
                {
                    // A float is widened to double for Math.Round and narrowed back, so the row
                    // keeps its float type.
                    return (float)Math.Round((double)(float)base.ValueInternal, 3);

                }
                if (base.ValueInternal != null && base.ValueInternal is System.Windows.Vector)
                {
                    System.Windows.Vector v = (System.Windows.Vector)base.ValueInternal;
                    return new System.Windows.Vector(Math.Round(v.X, 3), Math.Round(v.Y, 3));
                }

                if (_converter != null)
                {
                    // When a converter is set, any other value is shown as its string form.
                    return _converter.ConvertTo(null, null, base.ValueInternal, typeof(string));
                }

                return base.ValueInternal;
            }

            set
            {
                // Writes are dropped when the target has no attribute accessor.
                if (AttributeAccessor != null)
                {
                    object valueOut = value;
                    if (value is string)
                    {
                        string temp = (string)value; // Workaround for missing GUID converter in attribute editing.

                        // Text is parsed into the attribute's own type for Guid, ulong and byte,
                        // and text that fails to parse yields that type's default value; for
                        // example, "abc" for a byte attribute gives 0.
                        Type type = AttributeAccessor.GetValueType();
                        if(type == typeof(Guid))
                        {
                            Guid.TryParse(temp, out Guid valueGuid);
                            valueOut = valueGuid;
                        }
                        else if (type == typeof(ulong))
                        {
                            ulong.TryParse(temp, out ulong valueLong);
                            valueOut = valueLong;
                        }
                        else if (type == typeof(byte))
                        {
                            byte.TryParse(temp, out byte valueByte);
                            valueOut = valueByte;
                        }
                    }

                    if (_converter != null)
                    {
                        // A converter takes precedence: it converts the original value rather than
                        // the parsed one, using the invariant culture, and its result replaces
                        // valueOut.
                        valueOut = _converter.ConvertFrom(this, System.Globalization.CultureInfo.InvariantCulture, value);                       
                    }


                    // Recording a command instead of writing the attribute makes the edit
                    // undoable.
                    UndoRedoManager.RecordCommand(new ChangeAttributeCommand(valueOut, AttributeAccessor, SetFocus));
                }
            }
        }
        #endregion
    }
}
