using System;
using System.Collections.ObjectModel;
using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Represents a property of a <see cref="IDesignTimeBlock"/> that can be changed in the designer.
    /// </summary>
    public interface IDesignTimeBlockProperty : IInterchangeableInputContent
    {
        event EventHandler<DesignTimeBlockPropertyChangingEventArgs> PropertyChanging;
        event EventHandler<DesignTimeBlockPropertyEventArgs> PropertyChanged;
        event EventHandler<ValueChangedEventArgs<IBlockDataType>> DataTypeChanged;
        event EventHandler DisplayValueChanged;

        BlockPropertyDescriptor Descriptor { get; }

        /// <summary>
        /// Gets or sets the value of the property.
        /// </summary>
        object Value { get; set; }

        IBlockDataType CurrentDataType { get; set; }
        ReadOnlyObservableCollection<object> AvailableValues { get; }
        bool AreAvailableValuesUsed { get; }
        bool CanUnsetValue { get; set; }
        bool CanEditText { get; set; }
        void ResetToInitialValue();
        void NotifyPotentialDisplayValueChanged();
        object GetValue();
        void SetValue(object value);
        bool LoadPersistentValue(IPersistentWorkflowProperty source);
        string GetTextValue();
    }

    /// <summary>
    /// A design-time block property with a value of a known type.
    /// </summary>
    public interface IDesignTimeBlockProperty<TDesignTimeValueType> : IDesignTimeBlockProperty
    {
        new TDesignTimeValueType Value { get; set; }
        new ReadOnlyObservableCollection<TDesignTimeValueType> AvailableValues { get; }
    }
}
