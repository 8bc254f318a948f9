using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using log4net;
using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// An entry or exit point of a design-time block.
    /// </summary>
    public interface IDesignTimePort : IInterchangeableInputContent
    {
        IPortDescriptor PortDescriptor { get; }
        PortDirection Direction { get; }
        PortClass PortClass { get; }
        IReadOnlyCollection<IPortAttribute> Attributes { get; }
        ReadOnlyCollection<IDesignTimeConnection> Connections { get; }
        ReadOnlyCollection<Guid> SignalFlags { get; }
        bool IsConnected { get; }
        event EventHandler<ListChangedEventArgs<IDesignTimeConnection>> ConnectionsChanged;
        event NotifyCollectionChangedEventHandler SignalFlagListChanged;
        event EventHandler<AttributeChangedEventArgs> AttributeChanged;
        bool HasAttribute(int id);
        IPortAttribute GetAttribute(int id);
        Connectable RequestConnect(IDesignTimePort sourcePort);
        IDesignTimeConnection Connect(IDesignTimePort targetPort);
        IDesignTimeConnection Connect(IDesignTimePort targetPort, Guid signalFlagId);
        bool LoadPersistentPort(IPersistentWorkflowPort source, ILog logTarget = null);
        void Disconnect();
        void Disconnect(IDesignTimePort targetPort);
        void Disconnect(IDesignTimeConnection connection);
        ISignalFlag CreateSignalFlag(string name);
        ISignalFlag AddSignalFlag(Guid signalFlagId);
        bool RemoveSignalFlag(Guid id);
        ISignalFlag GetSignalFlag(Guid id);
        Connectable CheckConnect(IDesignTimePort targetPort);
    }
}
