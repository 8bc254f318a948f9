using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Contracts.Workflow;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Engine {
  /// <summary>
  /// Represents the runtime version of an input or output port.
  /// </summary>
  /// <remarks>
  /// Derived objects are internal and will be provided by the runtime engine.
  /// </remarks>
  public abstract class RuntimePort : IRuntimePort {
    #region NOTIFIERS
    #region CONNECTIONS
    /// <summary>
    /// A method for handling changes to the collection of connections
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The <see cref="ListChangedEventArgs{RuntimeConnection}"/> instance containing the event data.</param>
    internal event EventHandler<ListChangedEventArgs<RuntimeConnection>> ConnectionsChanged;
    #endregion
    #region PREFIX/POSTFIX
    /// <summary>
    /// A method for handling changes to the <see cref="Prefix"/> property.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The <see cref="ValueEventArgs{System.String}"/> instance containing the event data.</param>
    internal event EventHandler<ValueEventArgs<string>> PrefixChanged;

    /// <summary>
    /// A method for handling changes to the <see cref="Postfix"/> properties.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The <see cref="ValueEventArgs{System.String}"/> instance containing the event data.</param>
    internal event EventHandler<ValueEventArgs<string>> PostfixChanged;
    #endregion
    #region HASRUNTIMEERROR
    /// <summary>
    /// A method for handling changes to the <see cref="HasRuntimeError"/> property.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The <see cref="ValueEventArgs{System.Boolean}"/> instance containing the event data.</param>
    internal event EventHandler<ValueEventArgs<bool>> HasRuntimeErrorChanged;
    #endregion
    #endregion
    #region MEMBERS
    #region CONNECTIONS
    private readonly List<RuntimeConnection> _connections=new List<RuntimeConnection>();
    private readonly ReadOnlyCollection<RuntimeConnection> _readonlycollConnections;
    #endregion
    #region ATTRIBUTES
    /// <summary>
    /// The <see cref="_attributes"/> of this port
    /// </summary>
    protected IPortAttribute[] _attributes;
    #endregion
    #region PREFIX/POSTFIX
    private string ostrPrefix;
    private string ostrPostfix;
    #endregion
    #region NEEDSCOOPERATIONSYNCHRONIZATION
    private bool oblnNeedsCooperationSynchronization;
    #endregion
    #region HASRUNTIMERERROR
    private bool oblnHasRuntimeError;
    #endregion
    #region OWNER
    private readonly RuntimeBlock ostrOwner;
    #endregion
    #region PORTDESCRIPTOR
    private readonly IPortDescriptor ostrPortDescriptor;
    #endregion
    #region IDENTIFIER
    private string ostrIdentifier;
    #endregion
    #endregion
    #region CONSTRUCTORS
    #region RUNTIMEPORT
    /// <summary>
    /// Initialises a new instance of the <see cref="RuntimePort"/> class.
    /// </summary>
    /// <param name="owner">The owning runtime wrapper for the design time block for this port.</param>
    /// <param name="descriptor">The business object that describes the characteristics of this port instance.</param>
    /// <param name="attributes">The port attributes of this port.</param>
    protected RuntimePort(RuntimeBlock owner, IPortDescriptor descriptor, IPortAttribute[] attributes) {
      ostrOwner=owner;
      ostrPortDescriptor=descriptor;
      // The identifier starts as the descriptor's and can later be set independently of it.
      ostrIdentifier=descriptor.Identifier;
      // A read-only view over the live list, so callers see later changes but cannot modify it.
      _readonlycollConnections=_connections.AsReadOnly();
      NeedsCooperationSynchronization=false;
      _attributes=attributes;
    }
    #endregion
    #endregion
    #region PUBLIC PROPERTIES
    #region NEEDSCOOPERATIONSYNCHRONIZATION
    /// <summary>
    /// True if there is a need for synchronisation with other runtime blocks, false otherwise.
    /// </summary>
    public bool NeedsCooperationSynchronization {
      get {
        return oblnNeedsCooperationSynchronization;
      }

      set {
        oblnNeedsCooperationSynchronization=value;
      }
    }
    #endregion
    #region OWNER
    /// <summary>
    /// Gets the owning runtime wrapper for the design time block for this port.
    /// </summary>
    /// <value>
    /// An instance of type <see cref="RuntimeBlock"/> representing the owning runtime wrapper
    /// for the design time block for this port.
    /// </value>
    public RuntimeBlock Owner {
      get {
        return ostrOwner;
      }
    }
    #endregion
    #region PORTDESCRIPTOR
    /// <summary>
    /// Gets the business object that describes the characteristics of this port instance.
    /// </summary>
    /// <value>The business object that describes the characteristics of this port instance.</value>
    public IPortDescriptor PortDescriptor {
      get {
        return ostrPortDescriptor;
      }
    }
    #endregion
    #region PREFIX/POSTFIX
    /// <summary>
    /// Gets or sets the prefix.
    /// </summary>
    /// <value>The prefix.</value>
    public string Prefix {
      get {
        return ostrPrefix;
      }

      set {
        // The event fires only on a real change; string comparison is by value, and null counts as
        // a distinct value.
        if (value!=ostrPrefix) {
          ostrPrefix=value;
          PrefixChanged?.Invoke(this, new ValueEventArgs<string>(ostrPrefix));
        }
      }
    }

    /// <summary>
    /// Gets or sets the postfix.
    /// </summary>
    /// <value>The postfix.</value>
    public string Postfix {
      get {
        return ostrPostfix;
      }

      set {
        // The event fires only on a real change; string comparison is by value, and null counts as
        // a distinct value.
        if (value!=ostrPostfix) {
          ostrPostfix=value;
          PostfixChanged?.Invoke(this, new ValueEventArgs<string>(ostrPostfix));
        }
      }
    }
    #endregion
    #region IDENTIFIER
    /// <summary>
    /// Gets or sets the identifier.
    /// </summary>
    /// <value>The identifier.</value>
    public string Identifier {
      get {
        return ostrIdentifier;
      }

      set {
        ostrIdentifier=value;
      }
    }
    #endregion
    #region HASRUNTIMEERROR
    /// <summary>
    /// Gets a value indicating whether this instance has encountered a runtime error.
    /// </summary>
    /// <value>
    /// True if this instance has encountered a runtime error, false otherwise.
    /// </value>
    public bool HasRuntimeError {
      get {
        return oblnHasRuntimeError;
      }

      protected set {
        // The event fires only when the flag actually flips.
        if (value!=oblnHasRuntimeError) {
          oblnHasRuntimeError=value;
          HasRuntimeErrorChanged?.Invoke(this, new ValueEventArgs<bool>(value));
        }
      }
    }
    #endregion
    #endregion
    #region INTERNAL PROPERTIES
    #region CONNECTIONS
    internal ReadOnlyCollection<RuntimeConnection> Connections {
      get {
        return _readonlycollConnections;
      }
    }
    #endregion
    #endregion
    #region INTERNAL METHODS
    /// <summary>
    /// Indexes beyond the array count as absent; a negative index is not guarded and throws.
    /// </summary>
    internal bool HasAttribute(int e) {
      return e<_attributes.Length&&_attributes[e]!=null;
    }

    /// <summary>
    /// Returns null both for indexes beyond the array and for empty slots.
    /// </summary>
    internal IPortAttribute GetAttribute(int e) {
      if (e<_attributes.Length) {
        return _attributes[e];
      }
      return null;
    }

    internal void CopyAttributes(RuntimePort e) {
      // The array is shared, not copied, so both ports then see the same attribute slots.
      _attributes=e._attributes;
    }

    internal void CopyAttributes(IDesignTimePort e) {
      // Attributes are taken only when the design-time port exposes them as an IPortAttribute
      // array; otherwise the current ones are kept.
      if (e.Attributes is IPortAttribute[] attributes) {
        _attributes=attributes;
      }
    }

    internal RuntimeConnection Connect(RuntimePort e) {
      // A port whose direction includes In becomes the connection's InPort and the other port its
      // OutPort; otherwise the roles are reversed.
      RuntimeConnection connection=(PortDescriptor.Direction&PortDirection.In)!=0
        ? new RuntimeConnection(this, e)
        : new RuntimeConnection(e, this);
      {
        var newconnection=true;
        // An existing connection with the same InPort and OutPort is returned instead of a
        // duplicate, so connecting twice adds nothing and raises no event.
        for (var i=0; i<_connections.Count; i++) {
          var conn=_connections[i];
          if (conn.InPort==connection.InPort&&conn.OutPort==connection.OutPort) {
            connection=conn;
            newconnection=false;
            break;
          }
        }

        if (newconnection) {
          // A new link clears the error state, which raises HasRuntimeErrorChanged if an error was
          // set.
          HasRuntimeError=false;
          _connections.Add(connection);
          // The connection is added to both ports' lists, but ConnectionsChanged is raised only on
          // this port.
          e._connections.Add(connection);
          OnListChanged(null, new[] {connection}, ListAction.Add);
        }
      }

      return connection;
    }

    internal void Disconnect(RuntimePort e) {
      // Iterates backwards because RemoveConnection removes entries from this same list during the
      // loop.
      for (var j=_connections.Count-1; j>=0; j--) {
        RuntimeConnection connection=_connections[j];
        // Every connection touching the other port is removed, whichever side it is on.
        if (connection.InPort==e||connection.OutPort==e) {
          RemoveConnection(connection);
        }
      }
    }

    internal void RemoveConnection(RuntimeConnection e) {
      // The peer is the end that is not this port; it is detached first, then this port, so each
      // side raises its own Remove event.
      if (e.InPort==this) {
        e.OutPort.DetachConnection(e);
      } else {
        e.InPort.DetachConnection(e);
      }

      DetachConnection(e);
    }

    private void DetachConnection(RuntimeConnection e) {
      // Remove returns false if the connection is absent, so detaching twice raises no event and
      // leaves the error state unchanged.
      if (_connections.Remove(e)) {
        HasRuntimeError=false;
        OnListChanged(new[] {e}, null, ListAction.Remove);
      }
    }

    private void OnListChanged(IList<RuntimeConnection> removed, IList<RuntimeConnection> added, ListAction action) {
      ConnectionsChanged?.Invoke(this, new ListChangedEventArgs<RuntimeConnection>(removed, added, action));
    }
    #endregion
  }
}
