using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Workflow;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System;

namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// Describes the basic implementation of runtime block properties.
    /// </summary>
    public abstract class RuntimeBlockProperty : IRuntimeBlockProperty
    {
        /// <summary>
        /// Prefix and postfix start as null until first assigned, so the first assignment of a
        /// non-null text always raises the change event.
        /// </summary>
        private string prefix;
        private string postfix;
        private readonly RuntimeBlock owner;
        private string identifier;
        private readonly BlockPropertyDescriptor descriptor;
        /// <summary>
        /// Handlers are kept in private delegates so the interface events can be exposed explicitly
        /// while the class still raises them itself.
        /// </summary>
        private EventHandler<ValueEventArgs<string>> prefixChanged;
        private EventHandler<ValueEventArgs<string>> postfixChanged;
        private EventHandler<ValueEventArgs<object>> valueChanged;

        /// <summary>
        /// Updates the runtime property with the current value of the correponding design time version.
        /// </summary>
        /// <param name="designTimeBlockProperty">The property to update the current runtime property with.</param>
        public abstract void UpdatePropertyFromDesignTime(IDesignTimeBlockProperty designTimeBlockProperty);

        /// <summary>
        /// Gets the value of this property <see cref="IRuntimeBlockProperty.Value"/>
        /// </summary>
        public abstract object GetValue();

        /// <summary>
        /// Sets the value of this property <see cref="IRuntimeBlockProperty.Value"/>
        /// </summary>
        public abstract void SetValue(object value);

        /// <summary>
        /// Called by the owning block when it is destroyed.
        /// </summary>
        internal abstract void Destroy();

        /// <summary>
        /// Creates a new instance of <see cref="RuntimeBlockProperty"/> for a specific owner.
        /// </summary>
        /// <param name="owner">The owner of this port.</param>
        /// <param name="propertyDescriptor">The <see cref="BlockPropertyDescriptor"/> describing the
        /// port properties.</param>
        protected RuntimeBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor propertyDescriptor)
        {
            // The identifier is copied from the descriptor once; later changes through the setter
            // do not touch the descriptor.
            this.owner = owner;
            this.Identifier = propertyDescriptor.Identifier;
            this.descriptor = propertyDescriptor;
        }

        /// <summary>
        /// Gets the owner of this port.
        /// </summary>
        public RuntimeBlock Owner
        {
            get { return this.owner; }
        }

        /// <summary>
        /// Gets the identfier of this property, which is unique in the context of owner.
        /// </summary>
        public string Identifier
        {
            get
            {
                return this.identifier;
            }
            set
            {
                this.identifier = value;
            }
        }

        /// <summary>
        /// Gets the descriptor of this property.
        /// </summary>
        public BlockPropertyDescriptor Descriptor
        {
            get { return this.descriptor; }
        }

        /// <summary>
        /// Gets or sets a text representing a string that is prepended before the number.
        /// </summary>
        public string Prefix
        {
            get
            {
                return this.prefix;
            }
            set
            {
                // The event is raised only on an actual change, so assigning the same text again
                // notifies nobody; string comparison here is by value.
                if (value != this.prefix)
                {
                    this.prefix = value;

                    // The handler is copied to a local before the null check so an unsubscribe on
                    // another thread between check and call cannot cause a null invocation.
                    EventHandler<ValueEventArgs<string>> eventHandler = this.prefixChanged;
                    if (eventHandler != null)
                    {
                        eventHandler(this, new ValueEventArgs<string>(this.prefix));
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a text representing a string that is appended at the end of the string
        /// representing the number.
        /// </summary>
        public string Postfix
        {
            get
            {
                return this.postfix;
            }
            set
            {
                // Same rule as for the prefix: no event when the new text equals the current one.
                if (value != this.postfix)
                {
                    this.postfix = value;

                    EventHandler<ValueEventArgs<string>> eventHandler = this.postfixChanged;
                    if (eventHandler != null)
                    {
                        eventHandler(this, new ValueEventArgs<string>(this.postfix));
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of this property as object.
        /// </summary>
        public object Value
        {
            get
            {
                return this.GetValue();
            }
            // Assigning Value does not raise PropertyValueChanged by itself; derived classes must
            // call FirePropertyChanged when their value really changes.
            set
            {
                SetValue(value);
            }
        }

        /// <summary>
        /// Raised when something requests updates of clients that may be listening, e.g. a control,
        /// which is remoted to a client.
        /// </summary>
        event EventHandler<ValueEventArgs<string>> IRuntimeBlockProperty.PropertyPrefixChanged
        {
            add
            {
                this.prefixChanged += value;
            }
            remove
            {
                this.prefixChanged -= value;
            }
        }

        /// <summary>
        /// Raised when something requests updates of clients that may be listening, e.g. a control,
        /// which is remoted to a client.
        /// </summary>
        event EventHandler<ValueEventArgs<string>> IRuntimeBlockProperty.PropertyPostfixChanged
        {
            add
            {
                this.postfixChanged += value;
            }
            remove
            {
                this.postfixChanged -= value;
            }
        }

        /// <summary>
        /// Raised when the value of this property changes.
        /// </summary>
        event EventHandler<ValueEventArgs<object>> IRuntimeBlockProperty.PropertyValueChanged
        {
            add
            {
                this.valueChanged += value;
            }
            remove
            {
                this.valueChanged -= value;
            }
        }

        /// <summary>
        /// Will invoke PropertyValueChanged event notifying everyone who might be interested.
        /// </summary>
        /// <param name="value">The runtime value, that has changed. This must be of the exact runtime 
        /// value type of <see cref="RuntimeDataPort"/>.</param>
        public void FirePropertyChanged(object value)
        {
            // Local copy of the delegate for the same reason as in the prefix setter.
            EventHandler<ValueEventArgs<object>> eventHandler = this.valueChanged;
            if (eventHandler != null)
            {
                eventHandler(this, new ValueEventArgs<object>(value));
            }
        }
    }
}
