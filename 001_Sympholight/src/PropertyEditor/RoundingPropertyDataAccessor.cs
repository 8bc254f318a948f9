using System;
using System.ComponentModel;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Torverex.Scripting.Compatibility;

namespace Sympholight.PropertyEditor
{
    /// <summary> The rounding property data accessor. </summary>
    public class RoundingPropertyDataAccessor : PropertyDescriptorDataAccessor
    {
        /// <summary> The digits. </summary>
        private readonly int _digits;

        /// <summary> The _temp is read only. </summary>
        private bool _tempIsReadOnly;

        /// <summary> The read-only state requested at construction. </summary>
        private readonly bool _isReadOnly;

        /// <summary> Initializes a new instance of the <see cref="RoundingPropertyDataAccessor"/> class. </summary>
        /// <param name="target"> . </param>
        /// <param name="propertyName"> . </param>
        public RoundingPropertyDataAccessor(object target, string propertyName)
            : base(target, propertyName)
        {
            // Every constructor sets the initial read-only state from the target.
            this.SetPropertyReadOnly();
        }

        /// <summary> Initializes a new instance of the <see cref="RoundingPropertyDataAccessor"/> class. </summary>
        /// <param name="target"> . </param>
        /// <param name="propertyName"> . </param>
        /// <param name="attributes"> . </param>
        public RoundingPropertyDataAccessor(object target, string propertyName, Attribute[] attributes)
            : base(target, propertyName, attributes)
        {
            this.SetPropertyReadOnly();
        }

        /// <summary> Initializes a new instance of the <see cref="RoundingPropertyDataAccessor"/> class. </summary>
        /// <param name="target"> . </param>
        /// <param name="propertyDescriptor"> . </param>
        public RoundingPropertyDataAccessor(object target, PropertyDescriptor propertyDescriptor)
            : base(target, propertyDescriptor)
        {
            this.SetPropertyReadOnly();
        }

        /// <summary> Initializes a new instance of the <see cref="RoundingPropertyDataAccessor"/> class. </summary>
        /// <param name="target"> The target. </param>
        /// <param name="propertyDescriptor"> The property descriptor. </param>
        /// <param name="digits"> The digits. </param>
        public RoundingPropertyDataAccessor(object target, PropertyDescriptor propertyDescriptor, int digits)
            : base(target, propertyDescriptor)
        {
            this.SetPropertyReadOnly();
            this._digits = digits;
        }

        /// <summary> Initializes a new instance of the <see cref="RoundingPropertyDataAccessor"/> class. </summary>
        /// <param name="parent"> The parent. </param>
        /// <param name="target"> . </param>
        /// <param name="propertyDescriptor"> . </param>
        public RoundingPropertyDataAccessor(IPropertyDataAccessor? parent, object target, PropertyDescriptor propertyDescriptor)
            : base(parent, target, propertyDescriptor)
        {
            this.SetPropertyReadOnly();
        }

        /// <summary> Initializes a new instance of the <see cref="RoundingPropertyDataAccessor"/> class. </summary>
        /// <param name="target"> . </param>
        /// <param name="propertyDescriptor"> . </param>
        /// <param name="isReadOnly"> . </param>
        public RoundingPropertyDataAccessor(object target, PropertyDescriptor propertyDescriptor, bool isReadOnly)
            : base(target, propertyDescriptor)
        {
            // The requested state is kept apart from the one SetPropertyReadOnly reads from the target.
            this._isReadOnly = isReadOnly;
            this.SetPropertyReadOnly();
        }

        /// <summary> Whether the property is expanded. </summary>
        public bool IsExpanded => false;

        /// <summary> Whether the property is visible. </summary>
        public bool IsVisible => true;

        /// <summary> Gets a value indicating whether is read only. </summary>
        public override bool IsReadOnly
        {
            get
            {
                // A base read-only state always wins; the target's own flag can only add
                // read-only, never remove it.
                if (base.IsReadOnly)
                {
                    return true;
                }

                return this._tempIsReadOnly || this._isReadOnly;
            }
        }

        /// <summary> Gets or sets the value internal. </summary>
        protected override object? ValueInternal
        {
            get
            {
                var value = base.ValueInternal;
                if (value is double)
                {
                    // A digit count of zero or less falls back to 2 places. For example, 1.23456
                    // is shown as 1.23.
                    return Math.Round((double)value, this._digits > 0 ? this._digits : 2);
                }

                if (value is float)
                {
                    // Math.Round has no float overload, so the float is widened and a double is
                    // returned.
                    return Math.Round((float)value, this._digits > 0 ? this._digits : 2);
                }

                if (value is Vector2D vector2)
                {
                    return new Vector2D(
                        Math.Round(vector2.X, this._digits > 0 ? this._digits : 2),
                        Math.Round(vector2.Y, this._digits > 0 ? this._digits : 2));
                }

                if (value is Vector3D vector3)
                {
                    return new Vector3D(
                        Math.Round(vector3.X, this._digits > 0 ? this._digits : 2),
                        Math.Round(vector3.Y, this._digits > 0 ? this._digits : 2),
                        Math.Round(vector3.Z, this._digits > 0 ? this._digits : 2));
                }

                return base.ValueInternal;
            }

            set {
                // Only a string typed into a vector property is parsed; if the parse fails, the
                // raw string goes to the base setter.
                if (base.ValueInternal is Vector3D && value is string
                    && Vector3D.TryCreateVector3DFromString((string)value, out Vector3D result))
                {
                    base.ValueInternal = result;
                    return;
                }

                if (base.ValueInternal is Vector2D && value is string
                    && Vector2D.TryCreateVector2DFromString((string)value, out Vector2D vector2D))
                {
                    base.ValueInternal = vector2D;
                    return;
                }

                base.ValueInternal = value;
            }
        }

        /// <summary> Gets the unrounded value. </summary>
        protected object? UnroundedValueInternal => base.ValueInternal;

        /// <summary> The on value changed. </summary>
        public override void OnValueChanged()
        {
            base.OnValueChanged();
            // Read-only state is re-read after every value change, since the target can change it
            // per property.
            this.SetPropertyReadOnly();
        }

        /// <summary> The set property read only. </summary>
        private void SetPropertyReadOnly()
        {
            if (this.Target is IPropertyReadOnly propertyReadOnly)
            {
                this._tempIsReadOnly =
                    propertyReadOnly.GetPropertyReadOnly(this.ValueName);
            }
            else
            {
                this._tempIsReadOnly = false;
            }

            // Raises a change notice for Value so the bound editor re-evaluates its read-only
            // state.
            this.OnPropertyChanged("Value");
        }
    }
}
