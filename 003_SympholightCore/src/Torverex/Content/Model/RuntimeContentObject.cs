using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Torverex.Content.Model
{
    /// <summary>
    /// A content object as the engine, scripts and clients work with it: the runtime counterpart
    /// of a design-time object, with the current value of each property and the class's methods.
    /// Derived classes react to changes in <see cref="OnPropertyChanged"/> and carry out methods
    /// in <see cref="OnInvokeMethod"/>.
    /// </summary>
    public class RuntimeContentObject
    {
        private readonly ReadOnlyCollection<RuntimeProperty> _properties;
        private readonly Dictionary<string, RuntimeProperty> _propertiesByIdentifier = new Dictionary<string, RuntimeProperty>();
        private readonly ReadOnlyCollection<RuntimeContentObjectMethod> _methods;

        public RuntimeContentObject(RuntimeContent owner, ContentObjectType type, Guid id, object designTimeObjectIdentificator)
        {
            Owner = owner;
            Type = type;
            ID = id;
            DesignTimeObjectIdentificator = designTimeObjectIdentificator;

            var properties = new List<RuntimeProperty>();
            foreach (var descriptor in type.ContentClass.InheritedProperties)
            {
                var property = descriptor.CreateRuntimeInstance(this);
                properties.Add(property);
                _propertiesByIdentifier[descriptor.Identifier] = property;
            }
            _properties = properties.AsReadOnly();
            _methods = type.ContentClass.InheritedMethods.Select(m => new RuntimeContentObjectMethod(this, m)).ToList().AsReadOnly();
        }

        public RuntimeContent Owner { get; }

        public ContentObjectType Type { get; }

        public Guid ID { get; }

        /// <summary>
        /// What the factory was given to identify the design-time object (the object itself).
        /// </summary>
        public object DesignTimeObjectIdentificator { get; }

        public IList<RuntimeProperty> Properties
        {
            get { return _properties; }
        }

        public IList<RuntimeContentObjectMethod> Methods
        {
            get { return _methods; }
        }

        public string Identifier
        {
            get { return GetPropertyValue(BaseContentClass.PropertyIdentifier); }
        }

        public string DisplayName
        {
            get { return GetPropertyValue(BaseContentClass.PropertyDisplayName); }
        }

        public RuntimeProperty FindPropertyByIdentifier(string identifier)
        {
            RuntimeProperty property;
            return identifier != null && _propertiesByIdentifier.TryGetValue(identifier, out property) ? property : null;
        }

        public RuntimeContentObjectMethod FindMethodByIdentifier(string name)
        {
            return _methods.FirstOrDefault(m => m.Description.Name == name);
        }

        public RuntimeProperty GetProperty(ContentObjectPropertyDescriptor descriptor)
        {
            return _properties.FirstOrDefault(p => p.Description == descriptor) ?? FindPropertyByIdentifier(descriptor.Identifier);
        }

        public TRuntimeValueType GetPropertyValue<TDesignTimeValueType, TRuntimeValueType>(ContentObjectPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> descriptor)
        {
            return GetTypedProperty(descriptor).Value;
        }

        public void SetPropertyValue<TDesignTimeValueType, TRuntimeValueType>(ContentObjectPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> descriptor, TRuntimeValueType value)
        {
            SetPropertyValueInternal(descriptor, value);
        }

        protected void SetPropertyValueInternal<TDesignTimeValueType, TRuntimeValueType>(ContentObjectPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> descriptor, TRuntimeValueType value)
        {
            GetTypedProperty(descriptor).Value = value;
        }

        /// <summary>
        /// Called once the values of the design-time properties are taken from
        /// <paramref name="specification"/>; runtime-only properties keep their runtime values.
        /// </summary>
        protected virtual void OnInitializing(DesignTimeContentObject specification)
        {
        }

        /// <summary>
        /// Called after a property took a new value; the runtime content's listeners are told after.
        /// </summary>
        protected virtual void OnPropertyChanged(RuntimeProperty property)
        {
        }

        /// <summary>
        /// Called when the object leaves the runtime content.
        /// </summary>
        protected virtual void OnDestroy()
        {
        }

        /// <summary>
        /// Carries out a method of the class. An object whose class has methods overrides this.
        /// </summary>
        protected virtual object OnInvokeMethod(ContentObjectMethodDescriptor method, object[] arguments)
        {
            throw new NotSupportedException("The content object " + Type.Identifier + " does not carry out " + method.Name + ".");
        }

        internal void Initialize(DesignTimeContentObject specification)
        {
            if (specification != null)
            {
                foreach (var property in _properties)
                {
                    var source = specification.FindPropertyByIdentifier(property.Description.Identifier);
                    if (source != null && property.Description.IsDesignTimeProperty)
                    {
                        property.AssignDesignTimeValue(source.Value, false);
                    }
                }
            }
            OnInitializing(specification);
        }

        internal void Destroy()
        {
            OnDestroy();
        }

        /// <summary>
        /// Begins a use of the object, ended by <see cref="Release"/>. The object lives as long as
        /// its design-time object, so a use keeps nothing.
        /// </summary>
        public void AddReference()
        {
        }

        /// <summary>
        /// Ends a use that began with <see cref="RuntimeContent.GetInstance(System.Guid, bool)"/>.
        /// The object lives as long as its design-time object, so a use keeps nothing to give back.
        /// </summary>
        public void Release()
        {
        }

        /// <summary>
        /// Raised after a property of this object took a new value (after <see cref="OnPropertyChanged"/>).
        /// </summary>
        public event EventHandler<Torverex.Contracts.Internal.Common.ValueEventArgs<RuntimeProperty>> PropertyChanged;

        internal void NotifyPropertyChanged(RuntimeProperty property)
        {
            OnPropertyChanged(property);
            PropertyChanged?.Invoke(this, new Torverex.Contracts.Internal.Common.ValueEventArgs<RuntimeProperty>(property));
            if (Owner != null)
            {
                Owner.OnPropertyChanged(property);
            }
        }

        /// <summary>
        /// Carries out the method <paramref name="name"/> of the class with <paramref name="arguments"/>
        /// in order; out arguments are written back into the array. Returns the result, or null
        /// for a method without one.
        /// </summary>
        /// <exception cref="ArgumentException">The class has no method of that name.</exception>
        public object CallContentMethodInOut(string name, object[] arguments)
        {
            var method = FindMethodByIdentifier(name);
            if (method == null)
            {
                throw new ArgumentException("The content object " + Type.Identifier + " has no method " + name + ".", nameof(name));
            }
            return method.Invoke(arguments);
        }

        internal object InvokeMethod(ContentObjectMethodDescriptor method, object[] arguments)
        {
            return OnInvokeMethod(method, arguments);
        }

        private RuntimeProperty<TRuntimeValueType> GetTypedProperty<TDesignTimeValueType, TRuntimeValueType>(ContentObjectPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> descriptor)
        {
            var property = GetProperty(descriptor) as RuntimeProperty<TRuntimeValueType>;
            if (property == null)
            {
                throw new ArgumentException("The object of type " + Type.Identifier + " has no property " + descriptor.Identifier + ".");
            }
            return property;
        }

        public override string ToString()
        {
            return Type.Identifier + " " + ID;
        }
    }
}
