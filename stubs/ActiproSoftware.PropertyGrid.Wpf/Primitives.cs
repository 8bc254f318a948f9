// Compile-only stand-in for Actipro's property grid (ActiproSoftware.Windows.Controls.PropertyGrid.Primitives):
// the data accessors behind the grid's entries and the factory that makes them from objects'
// property descriptors. Values are read and written through the descriptors for real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.PropertyGrid.Primitives
{
    /// <summary>How far the grid's entries are refreshed.</summary>
    public enum PropertyRefreshBehavior
    {
        None,
        Value,
        Display,
        ReloadValues,
        PerformUpdate,
        ReconcileModifiedPropertyHierarchies,
        Full,
        All
    }

    /// <summary>Why an entry is refreshed.</summary>
    public enum PropertyRefreshReason
    {
        ValueChanged,
        ValueBeingSetByCodeOrUndoRedo,
        External,
        PropertyNeedsRefreshEvent,
        MergableValuesUpdate
    }

    /// <summary>An entry of the grid.</summary>
    public interface IDataAccessor : INotifyPropertyChanged
    {
        string DisplayName { get; }

        string Category { get; }

        string Description { get; }

        IDataAccessor Parent { get; }

        void Refresh(PropertyRefreshBehavior behavior);
    }

    /// <summary>A category entry of the grid.</summary>
    public interface ICategoryDataAccessor : IDataAccessor
    {
    }

    /// <summary>A property entry of the grid.</summary>
    public interface IPropertyDataAccessor : IDataAccessor
    {
        object Target { get; }

        object Value { get; set; }

        Type ValueType { get; }

        string ValueName { get; }

        string ValueAsString { get; }

        bool IsReadOnly { get; }

        bool IsMergable { get; }

        bool CanReset { get; }

        TypeConverter Converter { get; }

        IEnumerable StandardValues { get; }

        bool IsLimitedToStandardValues { get; }

        object ValueTemplateKey { get; }

        DataTemplate ValueTemplate { get; }

        DataTemplateSelector ValueTemplateSelector { get; }

        void Reset();
    }

    /// <summary>Options for a data factory.</summary>
    public class DataFactoryOptions
    {
        public IPropertyDataAccessor ParentAccessor { get; set; }

        public bool AreCategoriesAutoExpanded { get; set; } = true;
    }

    /// <summary>Makes the grid's entries for objects.</summary>
    public interface IDataFactory
    {
        IList<IDataAccessor> GetDataAccessors(object[] values, DataFactoryOptions options);
    }

    /// <summary>The base of the grid's entries: each public member reads its Internal member.</summary>
    public abstract class DataAccessorBase : IDataAccessor
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual string DisplayName => DisplayNameInternal;

        public virtual string Category => CategoryInternal;

        public virtual string Description => DescriptionInternal;

        public IDataAccessor Parent { get; set; }

        protected virtual string DisplayNameInternal => null;

        protected virtual string CategoryInternal => null;

        protected virtual string DescriptionInternal => null;

        public virtual void Refresh(PropertyRefreshBehavior behavior)
        {
            OnPropertyChanged((string)null);
        }

        public virtual void Refresh(PropertyRefreshReason reason)
        {
            OnPropertyChanged((string)null);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }

    /// <summary>A category entry.</summary>
    public class CategoryDataAccessor : DataAccessorBase, ICategoryDataAccessor
    {
        private readonly string _displayName;

        public CategoryDataAccessor()
        {
        }

        public CategoryDataAccessor(string displayName)
        {
            _displayName = displayName;
        }

        protected override string DisplayNameInternal => _displayName;

        public List<IDataAccessor> Accessors { get; } = new List<IDataAccessor>();
    }

    /// <summary>The base of property entries.</summary>
    public abstract class PropertyDataAccessorBase : DataAccessorBase, IPropertyDataAccessor, ITypeDescriptorContext
    {
        public virtual object Target => null;

        // The entry is the context its value converters are called with.
        IContainer ITypeDescriptorContext.Container => null;

        object ITypeDescriptorContext.Instance => Target;

        PropertyDescriptor ITypeDescriptorContext.PropertyDescriptor => null;

        bool ITypeDescriptorContext.OnComponentChanging() => true;

        void ITypeDescriptorContext.OnComponentChanged()
        {
        }

        object IServiceProvider.GetService(Type serviceType) => null;

        public virtual object Value
        {
            get => ValueInternal;
            set => ValueInternal = value;
        }

        public virtual Type ValueType => ValueTypeInternal;

        public string ValueName => ValueNameInternal;

        /// <summary>The value as text; setting it converts the text to the value type.</summary>
        public virtual string ValueAsString
        {
            get => ConvertToString(Value);
            set => Value = Converter != null && Converter.CanConvertFrom(typeof(string)) ? Converter.ConvertFromString(value) : value;
        }

        public virtual bool IsReadOnly => IsReadOnlyInternal;

        public virtual bool IsMergable => IsMergableInternal;

        public bool IsModified => IsModifiedInternal;

        public virtual bool CanReset => false;

        public virtual TypeConverter Converter => ValueType != null ? TypeDescriptor.GetConverter(ValueType) : null;

        public virtual IEnumerable StandardValues => StandardValuesInternal;

        public virtual bool IsLimitedToStandardValues => IsLimitedToStandardValuesInternal;

        public virtual object ValueTemplateKey => ValueTemplateKeyInternal;

        public virtual DataTemplate ValueTemplate => null;

        public virtual DataTemplateSelector ValueTemplateSelector => null;

        /// <summary>The type of the property.</summary>
        public virtual Type PropertyType => ValueType;

        protected virtual object ValueInternal { get; set; }

        protected virtual Type ValueTypeInternal => ValueInternal?.GetType() ?? typeof(object);

        protected virtual string ValueNameInternal => DisplayName;

        protected virtual bool IsReadOnlyInternal => false;

        protected virtual bool IsMergableInternal => true;

        protected virtual bool IsModifiedInternal => false;

        protected virtual IEnumerable StandardValuesInternal => Converter != null && Converter.GetStandardValuesSupported() ? Converter.GetStandardValues() : null;

        protected virtual bool IsLimitedToStandardValuesInternal => Converter != null && Converter.GetStandardValuesExclusive();

        protected virtual object ValueTemplateKeyInternal => null;

        public virtual void Reset()
        {
        }

        public virtual void OnValueChanged()
        {
            OnPropertyChanged(nameof(Value));
        }

        protected virtual string ConvertToString(object value)
        {
            if (value == null)
            {
                return null;
            }
            return Converter != null && Converter.CanConvertTo(typeof(string)) ? Converter.ConvertToString(value) : value.ToString();
        }
    }

    /// <summary>A property entry whose value is read through a property descriptor.</summary>
    public class PropertyDescriptorDataAccessor : PropertyDataAccessorBase
    {
        private readonly object _target;

        public PropertyDescriptorDataAccessor(object target, string propertyName)
            : this(target, TypeDescriptor.GetProperties(target)[propertyName])
        {
        }

        public PropertyDescriptorDataAccessor(object target, string propertyName, Attribute[] attributes)
            : this(target, TypeDescriptor.GetProperties(target, attributes)[propertyName])
        {
        }

        public PropertyDescriptorDataAccessor(object target, PropertyDescriptor propertyDescriptor)
        {
            _target = target;
            PropertyDescriptor = propertyDescriptor;
        }

        public PropertyDescriptorDataAccessor(IPropertyDataAccessor parent, object target, PropertyDescriptor propertyDescriptor)
            : this(target, propertyDescriptor)
        {
            Parent = parent;
        }

        public PropertyDescriptor PropertyDescriptor { get; }

        public override object Target => _target;

        public override string DisplayName => PropertyDescriptor?.DisplayName;

        public override string Category => PropertyDescriptor?.Category;

        public override string Description => PropertyDescriptor?.Description;

        public override bool IsReadOnly => PropertyDescriptor == null || PropertyDescriptor.IsReadOnly;

        public override TypeConverter Converter => PropertyDescriptor?.Converter;

        public override bool CanReset => PropertyDescriptor != null && PropertyDescriptor.CanResetValue(_target);

        protected override object ValueInternal
        {
            get => PropertyDescriptor?.GetValue(_target);
            set => PropertyDescriptor?.SetValue(_target, value);
        }

        protected override Type ValueTypeInternal => PropertyDescriptor?.PropertyType ?? typeof(object);

        protected override string ValueNameInternal => PropertyDescriptor?.Name;

        public override void Reset()
        {
            PropertyDescriptor?.ResetValue(_target);
        }
    }

    /// <summary>A property entry for a property that holds a collection.</summary>
    public class CollectionPropertyDescriptorDataAccessor : PropertyDescriptorDataAccessor
    {
        public CollectionPropertyDescriptorDataAccessor(object target, PropertyDescriptor propertyDescriptor)
            : base(target, propertyDescriptor)
        {
        }

        public CollectionPropertyDescriptorDataAccessor(IPropertyDataAccessor parent, object target, PropertyDescriptor propertyDescriptor)
            : base(parent, target, propertyDescriptor)
        {
        }
    }

    /// <summary>One entry standing for the same property of several objects.</summary>
    public class MergedPropertyDataAccessor : PropertyDataAccessorBase
    {
        public MergedPropertyDataAccessor(IList<IPropertyDataAccessor> accessors)
        {
            Accessors = accessors;
        }

        public MergedPropertyDataAccessor(IPropertyDataAccessor parent, IList<IPropertyDataAccessor> accessors)
            : this(accessors)
        {
            Parent = parent;
        }

        public IList<IPropertyDataAccessor> Accessors { get; }

        public override string DisplayName => Accessors.FirstOrDefault()?.DisplayName;

        public override string Category => Accessors.FirstOrDefault()?.Category;

        public override string Description => Accessors.FirstOrDefault()?.Description;

        public override bool IsReadOnly => Accessors.Any(a => a.IsReadOnly);

        /// <summary>The common value, or null when the objects' values differ.</summary>
        protected override object ValueInternal
        {
            get
            {
                object first = Accessors.FirstOrDefault()?.Value;
                return Accessors.All(a => Equals(a.Value, first)) ? first : null;
            }
            set
            {
                foreach (IPropertyDataAccessor accessor in Accessors)
                {
                    accessor.Value = value;
                }
            }
        }

        protected override Type ValueTypeInternal => Accessors.FirstOrDefault()?.ValueType ?? typeof(object);
    }

    /// <summary>A data factory that makes entries from the objects' property descriptors.</summary>
    public abstract class DataFactoryBase : IDataFactory
    {
        public virtual IList<IDataAccessor> GetDataAccessors(object[] values, DataFactoryOptions options)
        {
            return GetProperties(values, options)?.Cast<IDataAccessor>().ToList();
        }

        public virtual IList<IPropertyDataAccessor> GetProperties(object[] values, DataFactoryOptions options)
        {
            if (values == null || values.Length == 0)
            {
                return new List<IPropertyDataAccessor>();
            }
            if (values.Length == 1)
            {
                return GetProperties(values[0], options);
            }
            // several objects: one merged entry per property that all of them have
            List<IList<IPropertyDataAccessor>> lists = values.Select(v => GetProperties(v, options)).ToList();
            return lists[0]
                .Where(a => lists.All(l => l.Any(b => b.ValueName == a.ValueName && b.IsMergable)))
                .Select(a => (IPropertyDataAccessor)new MergedPropertyDataAccessor(lists.Select(l => l.First(b => b.ValueName == a.ValueName)).ToList()))
                .ToList();
        }

        protected abstract IList<IPropertyDataAccessor> GetProperties(object value, DataFactoryOptions options);
    }
}

namespace ActiproSoftware.Windows.Controls.PropertyGrid
{
    using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;

    /// <summary>Makes entries from the browsable properties of the objects' type descriptors.</summary>
    public class TypeDescriptorFactory : DataFactoryBase
    {
        protected override IList<IPropertyDataAccessor> GetProperties(object value, DataFactoryOptions options)
        {
            return TypeDescriptor.GetProperties(value, new Attribute[] { BrowsableAttribute.Yes })
                .Cast<PropertyDescriptor>()
                .Select(d => (IPropertyDataAccessor)new PropertyDescriptorDataAccessor(options?.ParentAccessor, value, d))
                .ToList();
        }
    }
}
