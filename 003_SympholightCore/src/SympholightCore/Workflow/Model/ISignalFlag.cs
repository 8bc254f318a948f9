using System;
using System.Collections.ObjectModel;
using Torverex.Scripting.Compatibility;
using Torverex.Contracts.Internal.EventArgs;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// A named, coloured flag that stands for an output port, so that inputs elsewhere can be
    /// connected to it without a drawn wire.
    /// </summary>
    public interface ISignalFlag
    {
        event EventHandler<ValueChangedEventArgs<string>> NameChanged;
        event EventHandler<ValueChangedEventArgs<ProPhotoColor>> ColorChanged;
        event EventHandler<ListChangedEventArgs<IDesignTimeConnection>> ConnectionsChanged;
        event EventHandler<ListChangedEventArgs<IDesignTimePort>> PortsChanged;
        IDesignTimeWorkflowModel Owner { get; }
        Guid Id { get; }
        string Name { get; set; }
        ProPhotoColor Color { get; set; }
        ReadOnlyCollection<IDesignTimeConnection> Connections { get; }
        ReadOnlyCollection<IDesignTimePort> Ports { get; }
        IDesignTimePort OwningPort { get; }
        void Delete();
        void AddConnection(IDesignTimeConnection connection);
        void RemoveConnection(IDesignTimeConnection connection);
        void AddPort(IDesignTimePort port);
        void RemovePort(IDesignTimePort port);
    }
}
