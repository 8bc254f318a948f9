using System;
using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// A design-time port that carries values.
    /// </summary>
    public interface IDesignTimeDataPort : IDesignTimePort, IDesignTimeDataTypeChangable
    {
        new DataPortDescriptor PortDescriptor { get; }
        object CurrentRuntimeValue { get; set; }
        bool EnableDynamicDataTypeChange { get; set; }
        new IBlockDataType CurrentDataType { get; set; }
        PortMode CurrentPortMode { get; set; }
        event EventHandler<ValueChangedEventArgs<IBlockDataType>> DataTypeChanged;
        event EventHandler<ValueChangedEventArgs<PortMode>> PortModeChanged;
        event EventHandler<ValueChangedEventArgs<object>> ValueChanged;
        bool RequestTypeChange(IBlockDataType newType);
        bool IsDataTypeCompatibleTo(IDesignTimeDataPort targetDataPort);
    }
}
