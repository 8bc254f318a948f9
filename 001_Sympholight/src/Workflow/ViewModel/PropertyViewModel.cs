/*
 * Shows one design-time block property as a connector view model. The constructor sets Value,
 * Name, Prefix and Postfix from the property and subscribes to five change events. Those events
 * later refresh Value or raise a DataType notification. DataType maps the property's current data
 * type category onto a port data type. RemoveEventHandler detaches the same five handlers the
 * constructor attached.
 */
using System;
using System.Globalization;
using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;

namespace Sympholight.Workflow.ViewModel
{
    public sealed class PropertyViewModel : ConnectorViewModel
    {
        private readonly IDesignTimeBlockProperty _property;

        /// <summary>
        /// The property must also implement IInterchangeableInputContent, because its Identifier
        /// goes to the base constructor and the cast throws InvalidCastException otherwise.
        /// </summary>
        public PropertyViewModel(IDesignTimeBlockProperty property, BlockViewModel parentViewModel)
            : base(parentViewModel, ((IInterchangeableInputContent)property).Identifier)
        {
            _property = property;
            // Value is set before the events are hooked, so the connector starts out with the
            // property's current value.
            Value = ToInvariantString(Property.Value);

            var content = (IInterchangeableInputContent)Property;
            Name = content.DisplayName;
            Prefix = content.Prefix;
            Postfix = content.Postfix;

            content.DisplayNameChanged += HandleItemDisplayNameChanged;
            content.PrefixChanged += HandleItemPrefixChanged;
            content.PostfixChanged += HandleItemPostfixChanged;
            Property.PropertyChanged += HandlePropertyChanged;
            Property.DataTypeChanged += HandleDataTypeChanged;
        }

        public override ConnectorType Type
        {
            get { return ConnectorType.Property; }
        }

        public override PortDataType DataType
        {
            get
            {
                // Stays Any when the property is null or its category is neither Number, Text nor
                // Bool.
                PortDataType dataType = PortDataType.Any;
                IDesignTimeBlockProperty property = Property;
                if (property != null)
                {
                    switch (((IDesignTimeDataTypeChangable)property).CurrentDataType.DataTypeCategory)
                    {
                        case BlockDataTypeCategory.Number:
                            dataType = PortDataType.Number;
                            break;
                        case BlockDataTypeCategory.Text:
                            dataType = PortDataType.String;
                            break;
                        case BlockDataTypeCategory.Bool:
                            dataType = PortDataType.Boolean;
                            break;
                    }
                }
                return dataType;
            }
        }

        public bool IsFocused
        {
            get { return false; }
        }

        public override bool IsConnectable
        {
            get { return true; }
        }

        public IDesignTimeBlockProperty Property
        {
            get { return _property; }
        }

        public override int GetHashCode()
        {
            // Mixes the property's hash with its owner block's hash using the
            // multiply-by-23-and-add pattern, so the same property gives the same hash only while
            // its owner is unchanged.
            return (17 * 23 + Property.GetHashCode()) * 23
                + ((IInterchangeableInputContent)Property).Owner.GetHashCode();
        }

        /// <summary>
        /// Must remove exactly the handlers the constructor added; any left attached keep the model
        /// referencing this view model and calling into it.
        /// </summary>
        protected override void RemoveEventHandler()
        {
            var content = (IInterchangeableInputContent)Property;
            content.DisplayNameChanged -= HandleItemDisplayNameChanged;
            content.PrefixChanged -= HandleItemPrefixChanged;
            content.PostfixChanged -= HandleItemPostfixChanged;
            Property.PropertyChanged -= HandlePropertyChanged;
            Property.DataTypeChanged -= HandleDataTypeChanged;
        }

        private void HandleDataTypeChanged(object sender, ValueChangedEventArgs<IBlockDataType> e)
        {
            // Only a notification is raised here, because DataType is recomputed from the property
            // on every read.
            OnPropertyChanged(nameof(DataType));
        }

        private void HandlePropertyChanged(object sender, DesignTimeBlockPropertyEventArgs e)
        {
            Value = ToInvariantString(Property.Value);
        }

        /// <summary>
        /// IConvertible values are formatted with the invariant culture, so 1.5 becomes "1.5" even
        /// under a culture that uses a decimal comma. Null becomes an empty string, and other
        /// objects fall back to their own ToString.
        /// </summary>
        private static string ToInvariantString(object value)
        {
            IConvertible convertible = value as IConvertible;
            if (convertible != null)
            {
                return convertible.ToString(CultureInfo.InvariantCulture);
            }
            if (value == null)
            {
                return string.Empty;
            }
            return value.ToString();
        }
    }
}
