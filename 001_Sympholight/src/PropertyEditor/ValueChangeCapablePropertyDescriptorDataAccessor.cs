/*
 * Exposes one property of a typed target to the property grid through delegates built from a
 * property expression. Reads call the compiled getter each time and round doubles, floats and
 * vectors to two decimals for display. Writes are not applied here: each one becomes a
 * ChangeObjectPropertyCommand, given the getter, setter and focus callback, and recorded with the
 * undo/redo manager, with font family, style, weight and stretch names first turned from strings
 * into their WPF types. The constructor can subscribe the accessor to a value-changed event so
 * outside changes refresh the row, and validation errors come from the target's own
 * IDataErrorInfo.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Torverex.Contracts.Internal.EventArgs;
using Sympholight.Commands;
using Sympholight.Commands.Devices;
using Sympholight.PropertyEditor.SystemModel;
using Sympholight.Properties;

namespace Sympholight.PropertyEditor
{
    /// <summary>
    /// The value change capable property descriptor data accessor.
    /// </summary>
    /// <typeparam name="TTargetType"> the target type </typeparam>
    /// <typeparam name="TPropertyType"> the property type </typeparam>
    public sealed class ValueChangeCapablePropertyDescriptorDataAccessor<TTargetType, TPropertyType>
        : CachedPropertyDataAccessorBase,
          IDataErrorInfo
    {
        /// <summary>
        /// Optional caption; when null, DisplayNameInternal falls back to the property name taken
        /// from the expression.
        /// </summary>
        private readonly string? _displayName;

        /// <summary>
        /// Open-instance delegate over the property's public get method; ValueInternal calls it
        /// with _target on every read, so the grid never shows a cached copy.
        /// </summary>
        private readonly Func<TTargetType, TPropertyType> _getter;

        /// <summary>
        /// Stays null when read-only was requested or the property has no public setter; it is only
        /// handed on to the commands built in ValueInternal.
        /// </summary>
        private readonly Action<TTargetType, TPropertyType>? _setter;

        /// <summary>
        /// Member name read from the expression body; it is the display fallback and the key passed
        /// to the target's IDataErrorInfo.
        /// </summary>
        private readonly string _valueName;

        private readonly TTargetType _target;

        /// <summary>
        /// Must be supplied whenever the accessor is writable, because every write records its
        /// command through it without a null check.
        /// </summary>
        private readonly ICommandManager? _undoRedoManager;

        private readonly CommandManager.FocusDelegate? _focus;

        /// <summary>
        /// Starts from the constructor argument and is forced to true when the property has no
        /// public setter.
        /// </summary>
        private readonly bool _isReadOnly;

        private readonly string? _category;

        private bool _isVisible;

        private readonly string? _description;

        public ValueChangeCapablePropertyDescriptorDataAccessor(
            TTargetType target,
            Expression<Func<TTargetType, TPropertyType>> expression,
            Action<EventHandler<ValueChangedEventArgs<TPropertyType>>>? eventAttachAction,
            string? displayName,
            string? category,
            ICommandManager? undoRedoManager,
            CommandManager.FocusDelegate? focus,
            string? description = null,
            bool isReadOnly = false)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            if (expression == null)
            {
                throw new ArgumentNullException(nameof(expression));
            }

            this.IsVisible = true;
            this._isReadOnly = isReadOnly;
            this._category = category;
            this._target = target;
            this._displayName = displayName;
            this._description = description;

            // Only a direct member access such as x => x.Width gives a MemberExpression here (name
            // "Width"); a conversion or method call in the body yields null and ends in the
            // ArgumentException below.
            var memberExpression = expression.Body as MemberExpression;
            if (!string.IsNullOrEmpty(memberExpression?.Member.Name))
            {
                this._valueName = memberExpression.Member.Name;
            }

            if (memberExpression != null)
            {
                PropertyInfo? propInfo = memberExpression.Member as PropertyInfo;
                if (propInfo != null)
                {
                    MethodInfo? getter = propInfo.GetGetMethod();

                    if (getter != null)
                    {
                        // CreateDelegate binds the get method as an open instance method, so the
                        // target becomes the delegate's first argument; it throws if the signature
                        // doesn't fit the requested Func type.
                        this._getter = (Func<TTargetType, TPropertyType>)Delegate.CreateDelegate(
                            typeof(Func<TTargetType, TPropertyType>),
                            getter);
                    }
                    else
                    {
                        throw new ArgumentException(Resources.PropertyMustHaveGetter, nameof(expression));
                    }

                    // The setter is looked up only when writing was requested; a missing public
                    // setter quietly downgrades the accessor to read-only instead of failing.
                    if (!this._isReadOnly)
                    {
                        MethodInfo? setter = propInfo.GetSetMethod();
                        if (setter != null)
                        {
                            this._setter = (Action<TTargetType, TPropertyType>)Delegate.CreateDelegate(
                                typeof(Action<TTargetType, TPropertyType>),
                                setter);
                        }
                        else
                        {
                            this._isReadOnly = true;
                        }
                    }
                }
                else
                {
                    // The member is a field or event rather than a property, so there is no getter
                    // to bind.
                    throw new ArgumentException(Resources.ExpressionMustReferPropertyOnly, nameof(expression));
                }
            }
            else
            {
                throw new ArgumentException(Resources.ExpressionMustReferPropertyOnly, nameof(expression));
            }

            this._undoRedoManager = undoRedoManager;
            this._focus = focus;

            // Runs last, after all checks have passed, so a constructor that throws never leaves a
            // subscription to this accessor behind.
            eventAttachAction?.Invoke(this.RelatedObject_ValueChanged);
        }

        /// <summary> Gets a value indicating whether is visible. </summary>
        public bool IsVisible
        {
            get => this._isVisible;
            set {
                this._isVisible = value;
            }
        }

        /// <summary> Whether the property is expanded. </summary>
        public bool IsExpanded => false;

        /// <summary> Whether the property can be reset. </summary>
        public override bool CanReset => false;

        /// <summary> Gets the target. </summary>
        public override object Target => this._target;

        /// <summary> Whether the property is read-only. </summary>
        public override bool IsReadOnly => _isReadOnly;

        /// <summary> Gets the description. </summary>
        public override string? Description => this._description;

        /// <summary> Gets the display name. </summary>
        protected override string DisplayNameInternal => this._displayName ?? this._valueName;

        /// <summary> Gets the category name. </summary>
        protected override string? CategoryInternal => this._category;

        #region IPropertyDataAccessor Members

        /// <summary> Whether the property is limited to its standard values. </summary>
        protected override bool IsLimitedToStandardValuesInternal => false;

        /// <summary>
        /// GenericDataFactory's multi-selection path only keeps accessors whose IsMergable is true.
        /// </summary>
        protected override bool IsMergableInternal => false;

        /// <summary> Whether the property has been modified. </summary>
        protected override bool IsModifiedInternal => !_isReadOnly;

        /// <summary> Whether the property is read-only. </summary>
        protected override bool IsReadOnlyInternal => _isReadOnly;

        /// <summary> Gets or sets the value internal. </summary>
        protected override object? ValueInternal {
            get {
                // Rounding affects only what the grid displays; the target keeps full precision,
                // e.g. 3.14159 is shown as 3.14.
                object? get = this._getter(this._target);
                if (get is double)
                {
                    return Math.Round((double)get, 2);
                }

                if (get is float)
                {
                    // The float is widened to double for rounding and narrowed back, so 2.678f
                    // comes out as roughly 2.68f.
                    return (float)Math.Round((float)get, 2);
                }

                if (get is System.Windows.Vector vector)
                {
                    // Each component is rounded separately, e.g. (1.234, 5.678) becomes (1.23,
                    // 5.68).
                    return new System.Windows.Vector(
                        Math.Round(vector.X, 2),
                        Math.Round(vector.Y, 2));
                }

                return get;
            }

            set {
                // Writes to a read-only accessor are dropped silently, so no command reaches the
                // undo history.
                if (this._isReadOnly)
                {
                    return;
                }

                ChangeObjectPropertyCommand<TTargetType, TPropertyType>? command = null;

                if (typeof(TPropertyType) == typeof(System.Windows.Media.FontFamily) && value is string)
                {
                    // A family name typed as text, e.g. "Arial", is wrapped in a FontFamily before
                    // the command is built.
                    value = new System.Windows.Media.FontFamily((string)value);
                    command = new ChangeObjectPropertyCommand<TTargetType, TPropertyType>(
                        this._target,
                        this.DisplayNameInternal,
                        (TPropertyType)value,
                        this._getter,
                        this._setter,
                        this._focus);
                }
                else if (typeof(TPropertyType) == typeof(System.Windows.FontStyle) && value is string styleName)
                {
                    // The name is matched case-insensitively against the public static properties
                    // of FontStyles, so "italic" resolves to FontStyles.Italic; an unknown name
                    // leaves command null and nothing is recorded.
                    PropertyInfo? propertyInfo = typeof(System.Windows.FontStyles).GetProperty(
                        styleName,
                        BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);

                    if (propertyInfo != null)
                    {
                        command = new ChangeObjectPropertyCommand<TTargetType, TPropertyType>(
                            this._target,
                            this.DisplayNameInternal,
                            (TPropertyType)propertyInfo.GetValue(null, null),
                            this._getter,
                            this._setter,
                            this._focus);
                    }
                }
                else if (typeof(TPropertyType) == typeof(System.Windows.FontWeight) && value is string weightName)
                {
                    // Same lookup against FontWeights, e.g. "bold" gives FontWeights.Bold;
                    // unmatched names are ignored.
                    PropertyInfo? propertyInfo = typeof(System.Windows.FontWeights).GetProperty(
                        weightName,
                        BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);

                    if (propertyInfo != null)
                    {
                        command = new ChangeObjectPropertyCommand<TTargetType, TPropertyType>(
                            this._target,
                            this.DisplayNameInternal,
                            (TPropertyType)propertyInfo.GetValue(null, null),
                            this._getter,
                            this._setter,
                            this._focus);
                    }
                }
                else if (typeof(TPropertyType) == typeof(System.Windows.FontStretch) && value is string stretchName)
                {
                    // Same lookup against FontStretches, e.g. "condensed" gives
                    // FontStretches.Condensed; unmatched names are ignored.
                    PropertyInfo? propertyInfo = typeof(System.Windows.FontStretches).GetProperty(
                        stretchName,
                        BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);

                    if (propertyInfo != null)
                    {
                        command = new ChangeObjectPropertyCommand<TTargetType, TPropertyType>(
                            this._target,
                            this.DisplayNameInternal,
                            (TPropertyType)propertyInfo.GetValue(null, null),
                            this._getter,
                            this._setter,
                            this._focus);
                    }
                }
                else
                {
                    // Any other value is cast straight to the property type, so a value of a
                    // different type throws here before anything is recorded.
                    command = new ChangeObjectPropertyCommand<TTargetType, TPropertyType>(
                        this._target,
                        this.DisplayNameInternal,
                        (TPropertyType)value,
                        this._getter,
                        this._setter,
                        this._focus);
                }

                if (command != null)
                {
                    // The change is handed to the manager as a command so it can be undone; this
                    // accessor never calls _setter itself.
                    this._undoRedoManager!.RecordCommand(command);
                }
            }
        }

        #endregion

        protected override string ValueNameInternal => this._valueName;

        protected override object? ValueTemplateKeyInternal => null;

        protected override Type ValueTypeInternal => typeof(TPropertyType);

        /// <summary>
        /// Yields null when the target does not implement IDataErrorInfo.
        /// </summary>
        string? IDataErrorInfo.Error => (this.Target as IDataErrorInfo)?.Error;

        #region IDataErrorInfo Members

        string? IDataErrorInfo.this[string? columnName] {
            get {
                // The grid asks about its "Value" column, which is translated to the target's own
                // property name, e.g. "Width", before the lookup.
                if ("Value" == columnName || nameof(IPropertyDataAccessor.Value) == columnName)
                {
                    return (this.Target as IDataErrorInfo)?[this.ValueName];
                }

                return null;
            }
        }
        #endregion

        /// <summary> The reset. </summary>
        public override void Reset()
        {
        }

        /// <summary>
        /// Attached through eventAttachAction in the constructor; a refresh with reason
        /// ValueChanged makes the grid read the value again through ValueInternal.
        /// </summary>
        void RelatedObject_ValueChanged(object sender, ValueChangedEventArgs<TPropertyType> e)
        {
            this.Refresh(PropertyRefreshReason.ValueChanged);
        }
    }
}
