using System;
using System.Threading;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// Represents a specific, typed property of a runtime block that can be controlled at runtime. The
    /// actual type of this property is specific to the concrete block type and the value it can hold is
    /// specific to the concrete type of this property.
    /// </summary>
    /// <typeparam name="TRuntimeValueType">The type of the value of the runtime block property.</typeparam>
    public abstract class RuntimeBlockProperty<TRuntimeValueType> : RuntimeBlockProperty
    {
        #region Private implementation

        /// <summary>
        /// Used to synchronize the access to the runtime value.
        /// </summary>
        private readonly object _thisLock = new object();

        /// <summary>
        /// The security token obtained from a design time block owner. Used to verify that the change
        /// comes from a trusted source.
        /// </summary>
        private object _securityToken;

        /// <summary>
        /// Indicates that the value is about to be changed from a design time property change. This means that
        /// the owner's ValidateDesignTimeChange check is used to authorize the change instead of AllowPropertyWriting.
        /// </summary>
        private bool _changeComingFromDesignTime;

        /// <summary>
        /// The current value of the property to be used at runtime.
        /// </summary>
        private TRuntimeValueType _currentValue;

        /// <summary>
        /// Indicates that this runtime property and its owner, most likely, are being destroyed.
        /// </summary>
        private bool _disposing;
        #endregion

        /// <summary>
        /// This is the protected constructor for <see cref="RuntimeBlockProperty{TRuntimeValueType}"/>.
        /// </summary>
        /// <param name="owner">The <see cref="RuntimeBlockProperty.Owner"/> value to set.</param>
        /// <param name="propertyDescriptor">The <see cref="RuntimeBlockProperty.Descriptor"/> value to set.</param>
        /// <param name="initialValue">The <see cref="Value"/> member of this property that is to be set on construction.</param>
        protected RuntimeBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor propertyDescriptor,
            TRuntimeValueType initialValue) : base(owner, propertyDescriptor)
        {
            _currentValue = initialValue;
        }

        /// <summary>
        /// Gets or sets the current value of this runtime property.
        /// </summary>
        /// <exception cref="UnauthorizedAccessException">Thrown if the property is not runtime read/write and
        /// the change is not authorized by the owner, either as a design time change or as a runtime write.</exception>
        public virtual TRuntimeValueType Value
        {
            get
            {
                lock (_thisLock)
                {
                    return _currentValue;
                }
            }
            set
            {
                // Recorded under the lock so the announcement can be made after the lock is
                // released.
                bool valueChanged = false;
                lock (_thisLock)
                {
                    //Unless this is a read/write property or we're disposing, we need to verify that we're changing the value in
                    //an expected mode.
                    if (!_disposing && (Descriptor.Access & WorkflowPropertyAccess.RuntimeReadWrite) !=
                        WorkflowPropertyAccess.RuntimeReadWrite)
                    {
                        if (_changeComingFromDesignTime)
                        {
                            if (!Owner.Compare(_securityToken))
                            {
                                throw new UnauthorizedAccessException(WorkflowEngineStrings.block_CannotChangeStateDuring);
                            }
                        }
                        else
                        {
                            if (!Owner.IsSecurityToken(_securityToken))
                            {
                                throw new UnauthorizedAccessException(WorkflowEngineStrings.block_CannotChangeStateDuringNoDesign);
                            }
                        }
                    }

                    // Uses static Equals, so two nulls count as equal. Writing an equal value
                    // changes nothing and is not announced by the setter.
                    if (!Equals(_currentValue, value))
                    {
                        _currentValue = value;
                        valueChanged = true;
                    }
                }

                // Skipped while the lock is still held, which happens when UpdatePropertyFromOwner
                // or UpdatePropertyFromDesignTime calls this setter from inside its own lock.
                // Those methods announce after they release it, so listeners never run under the
                // lock.
                if (!_disposing && valueChanged && !Monitor.IsEntered(_thisLock))
                {
                    Owner._UpdateProperty(this);
                    FirePropertyChanged(_currentValue);
                }
            }
        }

        /// <summary>
        /// Updates this runtime property value on behalf of its owner, using the given security token.
        /// </summary>
        /// <param name="securityToken">The security token used to authorize the change.</param>
        /// <param name="valueToWrite">The value to write.</param>
        public void UpdatePropertyFromOwner(object securityToken, TRuntimeValueType valueToWrite)
        {
            lock (_thisLock)
            {
                // The token is only visible while this lock is held, so another thread's setter
                // cannot be authorised with it. The lock is re-entrant, so the Value setter below
                // can take it again.
                _securityToken = securityToken;
                try
                {
                    Value = valueToWrite;
                }
                finally
                {
                    _securityToken = null;
                }
            }

            // Runs whether or not the value actually changed, because the setter does not pass its
            // change result back to this method.
            if (!_disposing && !Monitor.IsEntered(_thisLock))
            {
                Owner._UpdateProperty(this);
                FirePropertyChanged(_currentValue);
            }
        }

        /// <summary>
        /// Updates this runtime property value from the design time.
        /// </summary>
        /// <param name="designTimeBlockProperty">The design time property used to update this runtime property.</param>
        public override void UpdatePropertyFromDesignTime(IDesignTimeBlockProperty designTimeBlockProperty)
        {
            lock (_thisLock)
            {
                // The setter reads this flag to choose ValidateDesignTimeChange over
                // AllowPropertyWriting. It is instance state, so the write has to happen on this
                // thread inside the lock.
                _changeComingFromDesignTime = true;
                try
                {
                    Descriptor.Type.ApplyValue(designTimeBlockProperty, this,
                        designTimeBlockProperty.Owner.SecurityToken);
                }
                finally
                {
                    _changeComingFromDesignTime = false;
                }
            }

            if (!_disposing && !Monitor.IsEntered(_thisLock))
            {
                Owner._UpdateProperty(this);
                FirePropertyChanged(_currentValue);
            }
        }

        /// <inheritdoc />
        public sealed override object GetValue()
        {
            return Value;
        }

        /// <inheritdoc />
        public sealed override void SetValue(object value)
        {
            // A value of another type throws InvalidCastException. A null for a value-type
            // TRuntimeValueType throws NullReferenceException.
            Value = (TRuntimeValueType)value;
        }

        /// <summary>
        /// To be used by the deriving class to dispose of any managed memory held by this class or by it via public properties.
        /// </summary>
        protected virtual void OnDestroy()
        {
        }

        /// <inheritdoc />
        internal sealed override void Destroy()
        {
            // While this is set, the setter skips authorisation and announcements, so OnDestroy
            // can reset values without the owner's permission.
            _disposing = true;

            OnDestroy();

            // Cleared afterwards so later writes are checked and announced again.
            _disposing = false;
        }
    }
}
