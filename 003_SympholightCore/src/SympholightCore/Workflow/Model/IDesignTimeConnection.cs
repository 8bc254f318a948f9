using System;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Scripting.Compatibility;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// A design-time connection from an output port to an input port.
    /// </summary>
    public interface IDesignTimeConnection
    {
        IDesignTimePort InPort { get; }
        IDesignTimePort OutPort { get; }
        Guid SignalFlagId { get; }
        ProPhotoColor Color { get; set; }
        event EventHandler<ValueChangedEventArgs<ProPhotoColor>> ColorChanged;
    }
}
