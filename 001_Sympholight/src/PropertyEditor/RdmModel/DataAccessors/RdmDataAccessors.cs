/*
 * Connects RDM device properties to the Actipro property grid. RdmPropertyDataAccessor reads a
 * property's Value through an optional converter, and on writes converts the input back, fits it
 * to the descriptor's range and stores it. The RdmGenericPropertyDescriptor in this file wraps the
 * framework descriptor of that Value member: it takes its name from the RDM descriptor and writes
 * directly to the property. RdmSensorCollectionProperty wraps a sensor value, formats it with its
 * unit, and turns sensor refreshes into PropertyChanged. RdmPropertyCollectionDataAccessor shows
 * such a collection element as one grid entry whose only refresh path is the element's
 * CollectionChanged event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Torverex.Devices.Rdm.Enum;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using log4net;
using Sympholight.PropertyEditor.RdmModel.Converter;
using Sympholight.PropertyEditor.RdmModel.Properties;
using ActiproSoftware.Windows.Controls.PropertyGrid;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Sympholight.Annotations;

namespace Sympholight.PropertyEditor.RdmModel.DataAccessors
{
   /// <summary>
   /// Data accessor for main RDM properties
   /// </summary>
   public sealed class RdmPropertyDataAccessor<TValueType> : PropertyDescriptorDataAccessor, IRdmPropertyDataAccessor
   {
      #region Fields

      /// <summary>
      /// The RDM-side descriptor supplies the display name, description, access rights and range
      /// bounds. It is not the framework descriptor that the base class binds to.
      /// </summary>
      private readonly Properties.RdmGenericPropertyDescriptor<TValueType> _elRdmProp;
      /// <summary>
      /// This may be null. Every member below checks for null before use, either directly or
      /// through IsLimitedToStandardValues.
      /// </summary>
      private readonly TypeConverter _elConverter;
      private readonly RdmGenericProperty<TValueType> _elRdmValueProperty;
      private readonly ILog _elLog;
      /// <summary>
      /// The category is copied once in the constructor, so later changes to the descriptor's
      /// Category do not reach the grid.
      /// </summary>
      private readonly string _elCategory;
      /// <summary>
      /// These are plain flags. Setting them raises no change notification.
      /// </summary>
      private bool _eIsVisible;
      private bool _eIsExpanded;

      #endregion Fields

      #region Constructors
      /// <summary>
      /// Binds the grid entry to the property's Value through the RDM descriptor
      /// </summary>
      /// <param name="property">The actual property</param>
      /// <param name="descriptor">The property descriptor</param>
      /// <param name="converter">The converter of the shown value; null for none</param>
      public RdmPropertyDataAccessor(RdmGenericProperty<TValueType> property, Properties.RdmGenericPropertyDescriptor<TValueType> descriptor, TypeConverter converter)
         : base(property, new RdmGenericPropertyDescriptor<TValueType>(TypeDescriptor.GetProperties(property).Find(nameof(RdmGenericProperty<TValueType>.Value), true), descriptor))
      {
         // The base call finds the property's "Value" member with a case-insensitive lookup and
         // wraps it in this file's RdmGenericPropertyDescriptor. The unqualified name resolves to
         // that class and not to the Properties type.
         _elRdmValueProperty = property;
         _elRdmProp = descriptor;
         _elConverter = converter;
         _elCategory = descriptor.Category;
         _elLog = LogManager.GetLogger(typeof(RdmPropertyDataAccessor<TValueType>));
         // Each accessor starts visible and collapsed.
         IsVisible = true;
         IsExpanded = false;
         // Device-side refreshes reach the grid through OnRefreshReceived.
         property.PropertyNeedsRefresh += OnRefreshReceived;
      }
      #endregion Constructors

      #region Properties

      /// <inheritdoc />
      public override string Category => _elCategory;

      /// <summary>
      /// The visibility flag of the data accessor
      /// </summary>
      public bool IsVisible
      {
         get { return _eIsVisible; }
         set { _eIsVisible = value; }
      }

      /// <summary>
      /// The state of the expansion flag
      /// </summary>
      /// <remarks>
      /// This is only needed in display mode. The expansion state is only
      /// set if the grid is re-created.
      /// </remarks>
      public bool IsExpanded
      {
         get { return _eIsExpanded; }
         set { _eIsExpanded = value; }
      }

      /// <inheritdoc />
      public override string DisplayName => _elRdmProp.DisplayName;

      /// <inheritdoc />
      public override bool IsMergable => !IsReadOnly;

      /// <inheritdoc />
      public override bool IsReadOnly
      {
         get
         {
            // The descriptor's access rights come first. When they are not writeable the entry is
            // read-only whatever the property says; otherwise the property's own IsReadOnly flag
            // decides.
            if (_elRdmProp.PropertyAccess.IsWriteable()) return _elRdmValueProperty.IsReadOnly;
            return true;
         }
      }

      /// <inheritdoc />
      public override string Description => _elRdmProp.Description ?? base.Description;

      /// <inheritdoc />
      public override TypeConverter Converter => _elConverter ?? base.Converter;

      /// <summary>
      /// The descriptor of the data accessor
      /// </summary>
      public RdmPropertyDescriptorBase Descriptor => _elRdmProp;

      /// <inheritdoc />
      public override IEnumerable StandardValues
      {
         get
         {
            if(IsLimitedToStandardValues)
            {
               // The converter cannot be null here, because IsLimitedToStandardValues returns
               // false when there is no converter. This accessor is passed as the converter
               // context.
               IEnumerable lNewValue = _elConverter.GetStandardValues(this) as IEnumerable;
               return lNewValue;
            }

            return base.StandardValues;
         }
      }

      /// <inheritdoc />
      public override bool IsLimitedToStandardValues
      {
         get
         {
            // The entry is limited to standard values only when a converter exists and reports
            // that it supports them.
            if(_elConverter != null) return _elConverter.GetStandardValuesSupported(this);
            return false;
         }
      }

      /// <inheritdoc />
      protected override object ValueInternal
      {
         get
         {
            // With a converter, the raw value is always converted to a string using invariant
            // culture and a null context. For example, ByteToDmxPersonalityDescriptionConverter
            // turns a personality byte into its description text, or returns the value unchanged
            // when no description is found.
            return _elConverter == null ? base.ValueInternal : _elConverter.ConvertTo(null, CultureInfo.InvariantCulture, base.ValueInternal, typeof(string));
         }
         set
         {
            // The grid's input goes back through the converter with this accessor as context.
            // ByteToDmxPersonalityDescriptionConverter, for example, returns null for input that
            // is not a string and returns 0 when no description matches.
            var convertedValue = _elConverter == null ? value : _elConverter.ConvertFrom(this, CultureInfo.InvariantCulture, value);
            // Only IComparable results are range-checked. A null result is not IComparable, so it
            // falls through and is stored as null.
            if (convertedValue is IComparable)
            {
               // The check needs both Min and Max to be present. Enum values skip it even when
               // bounds exist.
               if (_elRdmProp.RangeAttribute?.Max != null && _elRdmProp.RangeAttribute?.Min != null && !convertedValue.GetType().IsEnum)
               {
                  // When the types differ the value is changed to the type of Min. For example, an
                  // int 300 against a byte Min makes Convert.ChangeType throw OverflowException;
                  // the warning is logged and the write is dropped entirely.
                  if (convertedValue.GetType() != _elRdmProp.RangeAttribute.Min.GetType())
                  {
                     try
                     {
                        // This converts the converter's output rather than the raw incoming value.
                        convertedValue = Convert.ChangeType(convertedValue, _elRdmProp.RangeAttribute.Min.GetType());
                     }
                     catch (Exception)
                     {
                        _elLog.Warn($"The value '{convertedValue}' does not apply cannot be converted and cannot be checked against either min '{_elRdmProp.RangeAttribute!.Min}' or max '{_elRdmProp.RangeAttribute.Max}'");
                        return;
                     }
                  }
                  // A positive Min.CompareTo means the value is below the minimum. The value is
                  // clamped, not rejected: with Min 1 and Max 512, an input of 0 stores 1.
                  if (_elRdmProp.RangeAttribute!.Min.CompareTo(convertedValue) > 0)
                  {
                     _elLog.Warn($"The value '{convertedValue}' is below the minimum '{_elRdmProp.RangeAttribute.Min}'");
                     base.ValueInternal = _elRdmProp.RangeAttribute.Min;
                     return;
                  }
                  else if (_elRdmProp.RangeAttribute.Max.CompareTo(convertedValue) < 0)
                  {
                     // A value above the maximum is also clamped. With Max 512, an input of 600
                     // stores 512 and logs a warning.
                     _elLog.Warn($"The value '{convertedValue}' is above the maximum '{_elRdmProp.RangeAttribute.Max}'");
                     base.ValueInternal = _elRdmProp.RangeAttribute.Max;
                     return;
                  }
                  else
                  {
                     // An in-range value is stored as converted, already in the type of Min.
                     base.ValueInternal = convertedValue;
                     return;
                  }
               }                  
            }
            // This is reached by values that are not IComparable, by enums, and when either bound
            // is missing. Such values are stored without any check.
            base.ValueInternal = convertedValue;
         }
      }

      /// <inheritdoc />
      protected override Type ValueTypeInternal
      {
         get
         {
            // A converter that changes type reports its own outbound type, which replaces the
            // property's real type.
            ITypeChangingConverter lAsTypeChangingConvert = _elConverter as ITypeChangingConverter;
            if (lAsTypeChangingConvert != null)
            {
               // Here GetStandardValues is called without a context, unlike in StandardValues.
               // ByteToDmxPersonalityDescriptionConverter does not override it, so the base
               // TypeConverter returns null, the count is 0, and the type stays string.
               if (lAsTypeChangingConvert.GetOutboundType() == typeof(string) && (_elConverter?.GetStandardValues()?.Count ?? 0) > 0)
               {
                  return typeof(IEnumerable<string>);
               }
               return lAsTypeChangingConvert.GetOutboundType();
            }

            // Without a type-changing converter, a string property that has standard values is
            // also reported as IEnumerable<string>.
            if (base.ValueTypeInternal == typeof(string) && (_elConverter?.GetStandardValues()?.Count ?? 0) > 0)
            {
               return typeof(IEnumerable<string>);
            }
            return base.ValueTypeInternal;
         }
      }
      #endregion Properties

      /// <summary>
      /// This is the change event callback of the RDM property. It notifies the grid about the required
      /// device value update.
      /// </summary>
      /// <param name="sender"><see cref="RdmGenericPropertyDescriptor{TValueType}"/> that triggered the refresh</param>
      /// <param name="args">Details about the call and the cause</param>
      private void OnRefreshReceived(object sender, PropertyNeedsRefreshEventArgs args)
      {
         // First the base accessor is asked to refresh from the device value. The IsReadOnly
         // notification follows only when the event says the read-only state changed, since
         // IsReadOnly reads the property's flag.
         Refresh(PropertyRefreshReason.PropertyNeedsRefreshEvent);
         if (args.ReadOnlyStateChanged)
         {
            OnPropertyChanged(nameof(IsReadOnly));
         }
      }
   }

   /// <summary>
   /// This is a property descriptor intended to use with Rdm properties in the property grid. In my opinion this is
   /// necessary, because of the grid internals.
   /// </summary>
   public sealed class RdmGenericPropertyDescriptor<TValueType> : PropertyDescriptor
   {
      #region Fields

      /// <summary>
      /// This is the framework descriptor of the property's Value member. Almost every member below
      /// passes through to it.
      /// </summary>
      private readonly PropertyDescriptor _eElementDescriptor;
      /// <summary>
      /// The RDM descriptor is used only for the name and display name, which both return its
      /// Identifier.
      /// </summary>
      private readonly Properties.RdmGenericPropertyDescriptor<TValueType> _elDescriptor;

      #endregion Fields

      /// <summary>
      /// Default constructor
      /// </summary>
      /// <param name="baseDescriptor">The description provided by the framework</param>
      /// <param name="descriptor">The RDM description</param>
      public RdmGenericPropertyDescriptor(PropertyDescriptor baseDescriptor, Properties.RdmGenericPropertyDescriptor<TValueType> descriptor) : base(baseDescriptor)
      {
         // The base constructor copies the wrapped descriptor's name and attributes. Name and
         // DisplayName are then overridden to use the RDM identifier.
         _eElementDescriptor = baseDescriptor;
         _elDescriptor = descriptor;
      }

      /// <inheritdoc />
      public override void AddValueChanged(object component, EventHandler handler)
      {
         _eElementDescriptor.AddValueChanged(component, handler);
      }

      /// <inheritdoc />
      public override bool CanResetValue(object component)
      {
         return _eElementDescriptor.CanResetValue(component);
      }

      /// <inheritdoc />
      public override bool Equals(object obj)
      {
         // The wrapper counts as equal to itself or to anything the wrapped descriptor equals.
         // GetHashCode also delegates, so the wrapper and the wrapped descriptor hash alike.
         return ReferenceEquals(this, obj) || _eElementDescriptor.Equals(obj);
      }

      /// <inheritdoc />
      public PropertyDescriptorCollection GetChildProperties()
      {
         // These three overloads hide the non-virtual base versions. Calls made through a
         // PropertyDescriptor reference reach only the (instance, filter) override, which
         // delegates in the same way.
         return _eElementDescriptor.GetChildProperties();
      }

      /// <inheritdoc />
      public PropertyDescriptorCollection GetChildProperties(Attribute[] filter)
      {
         return _eElementDescriptor.GetChildProperties(filter);
      }

      /// <inheritdoc />
      public PropertyDescriptorCollection GetChildProperties(object instance)
      {
         return _eElementDescriptor.GetChildProperties(instance);
      }

      /// <inheritdoc />
      public override PropertyDescriptorCollection GetChildProperties(object instance, Attribute[] filter)
      {
         return _eElementDescriptor.GetChildProperties(instance, filter);
      }

      /// <inheritdoc />
      public override object? GetEditor(Type editorBaseType)
      {
         return _eElementDescriptor.GetEditor(editorBaseType);
      }

      /// <inheritdoc />
      public override int GetHashCode()
      {
         return _eElementDescriptor.GetHashCode();
      }

      /// <inheritdoc />
      public override object? GetValue(object? component)
      {
         // Reads go through the wrapped descriptor. Writes in SetValue bypass it when the
         // component is an RDM property.
         return _eElementDescriptor.GetValue(component);
      }

      /// <inheritdoc />
      public override void RemoveValueChanged(object component, EventHandler handler)
      {
         _eElementDescriptor.RemoveValueChanged(component, handler);
      }

      /// <inheritdoc />
      public override void ResetValue(object component)
      {
         _eElementDescriptor.ResetValue(component);
      }

      /// <inheritdoc />
      public override void SetValue(object component, object value)
      {
         // Assigning Value directly on an RdmGenericProperty keeps the write inside the RDM
         // property. Any other component is written through the wrapped descriptor.
         var lAsProp = component as RdmGenericProperty<TValueType>;
         if (lAsProp != null)
         {
            if (typeof(TValueType) != typeof(string) && value is string strVal && typeof(TValueType) == typeof(IPAddress))
            {
               value = IPAddress.Parse(strVal);
            }
            // A value of the wrong runtime type makes this cast throw instead of being converted.
            lAsProp.Value = (TValueType)value;
         }
         else
         {
            _eElementDescriptor.SetValue(component, value);
         }
      }

      /// <inheritdoc />
      public override string DisplayName => _elDescriptor.Identifier;

      /// <inheritdoc />
      public override string Name => _elDescriptor.Identifier;

      /// <inheritdoc />
      public override bool ShouldSerializeValue(object component)
      {
         return _eElementDescriptor.ShouldSerializeValue(component);
      }

      /// <inheritdoc />
      public override Type ComponentType => _eElementDescriptor.ComponentType;

      /// <inheritdoc />
      public override TypeConverter? Converter => TypeDescriptor.GetConverter(typeof(TValueType));

      /// <inheritdoc />
      public override bool IsLocalizable => _eElementDescriptor.IsLocalizable;

      /// <inheritdoc />
      public override bool IsReadOnly => _eElementDescriptor.IsReadOnly;

      /// <inheritdoc />
      public override Type PropertyType => typeof(TValueType);

      /// <inheritdoc />
      public DesignerSerializationVisibility SerializationVisibility => _eElementDescriptor.SerializationVisibility;

      /// <inheritdoc />
      public override bool SupportsChangeEvents => _eElementDescriptor.SupportsChangeEvents;
   }

   /// <summary>
   /// The collection accessor
   /// </summary>
   public class RdmPropertyCollectionDataAccessor : IRdmPropertyDataAccessor, INotifyPropertyChanged
   {
      #region Fields

      /// <summary>
      /// The category is copied once from the descriptor, in the same way as in
      /// RdmPropertyDataAccessor.
      /// </summary>
      private readonly string _ElCategory;
      private readonly RdmPropertyDescriptorBase _ElDescriptor;
      private readonly IRdmCollectionElementProperty _ElProp;

      #endregion Fields

      #region Events

      /// <inheritdoc />
      public event PropertyChangedEventHandler? PropertyChanged;

      #endregion Events

      #region Constructors

      /// <summary>
      /// Initializes a new instance of the <see cref="RdmPropertyCollectionDataAccessor"/> class.
      /// </summary>
      /// <param name="collectionProperty">The collection proper</param>
      /// <param name="descriptor">The descriptor of the property</param>
      public RdmPropertyCollectionDataAccessor(IRdmCollectionElementProperty collectionProperty, RdmPropertyDescriptorBase descriptor)
      {
         _ElProp = collectionProperty;
         _ElCategory = descriptor.Category;
         _ElDescriptor = descriptor;
         // RootOnly maps to Display and everything else maps to All. Both end in the same branch
         // of Refresh, so each collection change raises the same two notifications.
         collectionProperty.CollectionChanged += (_, behavior) => Refresh(behavior == CollectionElementChanged.RootOnly ? PropertyRefreshBehavior.Display : PropertyRefreshBehavior.All);
      }

      #endregion Constructors

      #region Properties

      /// <inheritdoc />
      public bool CanAddChild => false;

      /// <inheritdoc />
      public bool CanRemove => false;

      /// <inheritdoc />
      public bool CanReset => false;

      /// <inheritdoc />
      public string Category => _ElCategory;

      /// <inheritdoc />
      public TypeConverter Converter => null;

      /// <inheritdoc />
      public string Description => Descriptor.Description;

      /// <inheritdoc />
      public string DisplayName => Descriptor.DisplayName;

      /// <inheritdoc />
      public bool IsLimitedToStandardValues => false;

      /// <inheritdoc />
      public bool IsMergable => false;

      /// <inheritdoc />
      public bool IsModified => false;

      /// <inheritdoc />
      public bool IsReadOnly => false;

      /// <summary>
      /// Unlike RdmPropertyDataAccessor, this accessor always reports false and has no setter.
      /// </summary>
      public bool IsVisible => false;

      /// <inheritdoc />
      public bool IsExpanded => false;

      /// <inheritdoc />
      public DataTemplate NameTemplate => null;

      /// <inheritdoc />
      public object NameTemplateKey => null;

      /// <inheritdoc />
      public DataTemplateSelector NameTemplateSelector => null;

      /// <inheritdoc />
      public IDataAccessor Parent => null;

      /// <inheritdoc />
      public PropertyGridSortImportance SortImportance => PropertyGridSortImportance.Low;

      /// <inheritdoc />
      public IEnumerable StandardValues => null;

      /// <inheritdoc />
      public IEnumerable<string> StandardValuesAsStrings => null;

      /// <inheritdoc />
      public object Target => _ElProp.Property;

      /// <inheritdoc />
      public object Value
      {
         // The value is the collection element object itself rather than a scalar, so the grid
         // shows it as an object. Writing it throws.
         get => _ElProp;
         set => throw new NotSupportedException();
      }

      /// <inheritdoc />
      public string ValueName => null;

      /// <inheritdoc />
      public object[] Values => new object[] { _ElProp };

      /// <inheritdoc />
      public string ValueAsString
      {
         // Both directions throw, and each throws a different exception type.
         get => throw new NotSupportedException();
         set => throw new InvalidOperationException();
      }

      /// <inheritdoc />
      public DataTemplate ValueTemplate => null;

      /// <inheritdoc />
      public object ValueTemplateKey => null;

      /// <inheritdoc />
      public DataTemplateSelector ValueTemplateSelector => null;

      /// <inheritdoc />
      public Type ValueType => _ElProp.GetType();

      /// <summary>
      /// The central RDM property descriptor
      /// </summary>
      public RdmPropertyDescriptorBase Descriptor => _ElDescriptor;

      #endregion Properties

      #region Methods

      /// <inheritdoc />
      public void AddChild()
      {
      }

      /// <inheritdoc />
      public void OnRemoved(IPropertyDataAccessor propertyDataAccessor)
      {
      }

      /// <inheritdoc />
      public void Refresh(PropertyRefreshBehavior behavior)
      {
         // None raises only Value. All and Display also call OnPropertyChanged with no argument,
         // so CallerMemberName supplies the name "Refresh". Any other behavior value raises
         // nothing.
         switch (behavior)
         {
            case PropertyRefreshBehavior.None:
               OnPropertyChanged(nameof(Value));
               return;
            case PropertyRefreshBehavior.All:
            case PropertyRefreshBehavior.Display:
               OnPropertyChanged(nameof(Value));
               OnPropertyChanged();
               return;
         }
      }

      /// <inheritdoc />
      public void Refresh(PropertyRefreshReason reason)
      {
         // A refresh by reason is not supported here. Only the behavior overload, driven by
         // CollectionChanged, refreshes this accessor.
         throw new NotSupportedException();
      }

      /// <inheritdoc />
      public void Remove()
      {
         throw new NotSupportedException();
      }

      /// <inheritdoc />
      public void Reset()
      {
         throw new NotSupportedException();
      }

      /// <summary>
      /// The change event notifier
      /// </summary>
      /// <param name="propertyName"></param>
      [NotifyPropertyChangedInvocator]
      private void OnPropertyChanged([CallerMemberName] string propertyName = null)
      {
         // PropertyChanged is raised only if a handler is attached.
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }
      #endregion Methods
   }

   /// <summary>
   /// Collection element property to hold the sensor properties
   /// </summary>
   public class RdmSensorCollectionProperty : IRdmCollectionElementProperty, INotifyPropertyChanged
   {
      #region Fields

      /// <summary>
      /// The field has the base type, but the constructor accepts only RdmSensorValueProperty and
      /// the field is readonly. The casts in IsOutOfRange and Value therefore always succeed unless
      /// a null was passed in.
      /// </summary>
      private readonly RdmPropertyBase _ElProperty;
      private readonly RdmDeviceSelectionObject _ElRdmSelection;

      #endregion Fields

      #region Constructors

      /// <summary>
      /// Constructs from the base property and the selection
      /// </summary>
      /// <param name="property">The base property</param>
      /// <param name="selectionObject">The device selection instance</param>
      public RdmSensorCollectionProperty(RdmSensorValueProperty property, RdmDeviceSelectionObject selectionObject)
      {
         _ElProperty = property;
         _ElRdmSelection = selectionObject;
         // Sensor refreshes are turned into PropertyChanged for Value and ValueAsString.
         // CollectionChanged is raised only through OnCollectionChanged.
         property.PropertyNeedsRefresh += OnNeedsRefresh;
      }

      #endregion Constructors

      #region Events

      /// <inheritdoc />
      public event EventHandler<CollectionElementChanged>? CollectionChanged;

      /// <inheritdoc />
      public event PropertyChangedEventHandler PropertyChanged;

      #endregion Events

      #region Properties

      /// <inheritdoc />
      public RdmPropertyBase Property => _ElProperty;

      /// <inheritdoc />
      public RdmDeviceSelectionObject SelectionObject => _ElRdmSelection;

      /// <inheritdoc />
      public bool IsOutOfRange => ((RdmSensorValueProperty)Property).IsOutOfRange;

      /// <inheritdoc />
      public short Value => ((RdmSensorValueProperty)Property).CurrentValue;

      /// <inheritdoc />
      public string ValueAsString => ToString();

      /// <inheritdoc />
      public ReadOnlyCollection<RdmPropertyBase>? Children => Property.Childs;

      #endregion Properties

      #region Methods

      /// <inheritdoc />
      public override string ToString()
      {
         // An empty string is returned only when Property does not match RdmSensorValueProperty,
         // which happens only if a null was passed to the constructor.
         string lRetVal = "";
         if (Property is RdmSensorValueProperty lProp)
         {
            // The sensor's unit and prefix are used to format CurrentValue. If the converter
            // returns null, the raw number is printed with invariant culture instead.
            string? lAsString = (string?)new SensorValueToStringConverter(lProp.Unit, lProp.Prefix, false).ConvertTo(lProp.CurrentValue, typeof(string));
            lRetVal = lAsString ?? lProp.CurrentValue.ToString(CultureInfo.InvariantCulture);
         }
         return lRetVal;
      }

      /// <summary>
      /// Refresh callback
      /// </summary>
      /// <param name="reason">The reason to the refresh</param>
      private void OnCollectionChanged(CollectionElementChanged reason)
      {
         // CollectionChanged is raised only if a handler is attached, and the reason is passed
         // through unchanged.
         CollectionChanged?.Invoke(this, reason);
      }

      /// <summary>
      /// Generic value change functionality
      /// </summary>
      /// <param name="propertyName">The name of the property which changed</param>
      [NotifyPropertyChangedInvocator]
      protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
      {
         // Subclasses can override this to change how the notification is raised.
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }

      /// <summary>
      /// This is the change event callback of the RDM property. It notifies the grid about the required
      /// device value update.
      /// </summary>
      /// <param name="sender"><see cref="RdmSensorValueProperty"/> which triggered the refresh</param>
      /// <param name="arg">Details about the call and the cause</param>
      private void OnNeedsRefresh(object? sender, PropertyNeedsRefreshEventArgs arg)
      {
         // Only refreshes sent by a sensor value property are forwarded. ValueAsString is
         // announced along with Value because it is built from CurrentValue through ToString.
         if (sender is RdmSensorValueProperty)
         {
            OnPropertyChanged(nameof(Value));
            OnPropertyChanged(nameof(ValueAsString));
         }
      }
      #endregion Methods
   }
}
