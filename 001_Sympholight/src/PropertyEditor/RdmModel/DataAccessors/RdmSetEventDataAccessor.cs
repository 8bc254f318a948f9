using System.ComponentModel;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Torverex.Devices.Rdm.Enum;
using Sympholight.PropertyEditor.RdmModel.Properties;

namespace Sympholight.PropertyEditor.RdmModel.DataAccessors
{
   /// <summary>
   /// Accessor for the SetEvents property
   /// </summary>
   public sealed class RdmSetEventDataAccessor : PropertyDescriptorDataAccessor, IRdmPropertyDataAccessor
   {
      #region Fields

      private readonly RdmSetEventProperty _elProperty;
      private readonly RdmSetEventPropertyDescriptor _elPropDescriptor;
      private readonly string _elCategory;
      private bool _eIsVisible;
      private bool _eIsExpanded;

      #endregion Fields

      #region Constructors
      /// <summary>
      /// Default constructor
      /// </summary>
      /// <param name="property">The actual property</param>
      /// <param name="descriptor">The property descriptor</param>
      public RdmSetEventDataAccessor(RdmSetEventProperty property, RdmSetEventPropertyDescriptor descriptor)
         :base(property, new RdmEventPropertyDescriptor(TypeDescriptor.GetProperties(property).Find(nameof(RdmSetEventProperty.Value), true), descriptor))
      {
         _elProperty = property;
         _elPropDescriptor = descriptor;
         _elCategory = descriptor.Category;
         // Accessors start visible and collapsed. The refresh handler is subscribed last, after
         // every field is set.
         IsVisible = true;
         IsExpanded = false;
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
      public override string DisplayName => _elPropDescriptor.DisplayName;

      /// <inheritdoc />
      public override bool IsMergable => !IsReadOnly;

      /// <inheritdoc />
      public override bool IsReadOnly
      {
         get
         {
            // Writable only when the descriptor's access allows writing and the property is not
            // read-only.
            if (_elPropDescriptor.PropertyAccess.IsWriteable()) return _elProperty.IsReadOnly;
            return true;
         }
      }

      /// <inheritdoc />
      public override string Description => _elPropDescriptor.Description ?? base.Description;

      /// <summary>
      /// The descriptor of the data accessor
      /// </summary>
      public RdmPropertyDescriptorBase Descriptor => _elPropDescriptor;

      /// <inheritdoc />
      protected override object ValueInternal
      {
         get
         {
            // The value is always read straight from the target property. No setter is overridden
            // here, so writes go through the base accessor.
            return ((RdmSetEventProperty)Target).Value;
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
         Refresh(PropertyRefreshReason.PropertyNeedsRefreshEvent);
         // A change in the read-only state is raised on its own so the grid updates whether the
         // row can be edited.
         if (args.ReadOnlyStateChanged)
         {
            OnPropertyChanged(nameof(IsReadOnly));
         }
      }
   }
}
