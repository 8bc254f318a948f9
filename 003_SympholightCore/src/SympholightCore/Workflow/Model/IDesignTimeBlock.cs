using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// A block placed in a design-time workflow, with its ports, properties and inputs.
    /// </summary>
    public interface IDesignTimeBlock
    {
        string TargetDisplayName { get; set; }
        WorkflowScheduleModes ScheduleMode { get; set; }
        Guid CollaborationInstance { get; set; }
        string DisplayName { get; set; }
        string Identifier { get; set; }
        string TargetId { get; set; }
        string HardwareId { get; set; }
        bool IsValid { get; }
        bool IsTargetValid { get; set; }
        double ConnectorNameMinWidth { get; }
        double X { get; set; }
        double Y { get; set; }
        Guid Id { get; }
        IDesignTimeWorkflowModel Owner { get; }
        IBlockType Type { get; }
        ReadOnlyCollection<IDesignTimePort> Ports { get; }
        ReadOnlyCollection<IDesignTimeBlockProperty> Properties { get; }
        ReadOnlyCollection<IDesignTimeInterchangeableInput> InterchangeableInputs { get; }
        object SecurityToken { get; }
        Guid ShowTab { get; set; }
        bool IsLoading { get; }
        bool CalculationFailed { get; set; }
        event EventHandler<ValueChangedEventArgs<bool>> CalculationFailedChanged;
        event EventHandler<ValueChangedEventArgs<string>> DisplayNameChanged;
        event EventHandler<ValueChangedEventArgs<WorkflowScheduleModes>> ScheduleModeChanged;
        event EventHandler<ValueChangedEventArgs<string>> IdentifierChanged;
        event EventHandler<ValueChangedEventArgs<string>> TargetIdChanged;
        event EventHandler<ValueChangedEventArgs<string>> HardwareIdChanged;
        event EventHandler<ValueChangedEventArgs<string>> TargetDisplayNameChanged;
        event EventHandler<ValueChangedEventArgs<Guid>> CollaborationInstanceChanged;
        event EventHandler<ValueChangedEventArgs<bool>> IsValidChanged;
        event EventHandler<ValueChangedEventArgs<bool>> IsTargetValidChanged;
        event EventHandler<ValueChangedEventArgs<double>> BlockPositionXChanged;
        event EventHandler<ValueChangedEventArgs<double>> BlockPositionYChanged;
        event NotifyCollectionChangedEventHandler PortsChanged;
        event NotifyCollectionChangedEventHandler PropertiesChanged;
        event NotifyCollectionChangedEventHandler InterchangeableInputsChanged;
        event EventHandler<ValueChangedEventArgs<bool>> UpdateTransactionChanged;
        bool LoadPersistentBlock(IPersistentWorkflowBlock source, log4net.ILog logTarget = null, bool withoutTargetId = false);
        IDesignTimeBlockProperty GetProperty(BlockPropertyDescriptor descriptor);
        IDesignTimeBlockProperty<TDesignTimeValueType> GetProperty<TDesignTimeValueType, TRuntimeValueType>(BlockPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> descriptor);
        TDesignTimeValueType GetPropertyValue<TDesignTimeValueType, TRuntimeValueType>(BlockPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> descriptor);
        void SetPropertyValue<TDesignTimeValueType, TRuntimeValueType>(BlockPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> descriptor, TDesignTimeValueType value);
        IDesignTimePort FindPortByIdentifier(string identifier);
        IDesignTimePort FindPortByIdentifier(string identifier, out int portIndex);
        IDesignTimeBlockProperty FindPropertyByIdentifier(string identifier, out int foundPropertyIndex, out int foundInterchangeableIndex);
        IDesignTimeBlockProperty FindPropertyByIdentifier(string identifier);
        IDesignTimeInterchangeableInput FindInputByIdentifier(string identifier);
        IDesignTimeInterchangeableInput FindInputByIdentifier(string identifier, out int index);
        IDesignTimePort GetPort(IPortDescriptor descriptor);
        IDesignTimeInterchangeableInput GetInput(InterchangeableInputDescriptor descriptor);
        void OverrideSavedPropertyValue(IDesignTimeBlockProperty property, ref string savedValue);
        void OnParentModelLoaded();
        void BeginUpdate();
        void EndUpdate();
        void SetPropertyDataType(IDesignTimeBlockProperty property, IBlockDataType newDataType);
    }
}
