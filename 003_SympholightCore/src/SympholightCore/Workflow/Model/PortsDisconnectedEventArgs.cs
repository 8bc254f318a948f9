namespace SympholightCore.Workflow.Model
{
  using System;

  /// <summary>
  /// Arguments class for port connection/disconnection events.
  /// </summary>
  public sealed class PortsDisconnectedEventArgs : EventArgs
  {
    /// <summary>
    /// Stored as given; null is not rejected.
    /// </summary>
    private readonly IDesignTimeConnection connection;

    /// <summary>
    /// Constructs a new instance of the <see cref="PortsDisconnectedEventArgs"/> class.
    /// </summary>
    /// <param name="connection">The connection that was destroyed.</param>
    public PortsDisconnectedEventArgs(IDesignTimeConnection connection)
    {
      // The connection may be null; it is not checked.
      this.connection = connection;
    }

    /// <summary>
    /// The connection that was destroyed.
    /// </summary>
    public IDesignTimeConnection Connection
    {
      get { return this.connection; }
    }
  }
}
