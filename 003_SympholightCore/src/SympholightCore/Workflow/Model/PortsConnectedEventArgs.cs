namespace SympholightCore.Workflow.Model
{
  using System;

  /// <summary>
  /// Arguments class for port connection/disconnection events.
  /// </summary>
  public sealed class PortsConnectedEventArgs : EventArgs
  {
    /// <summary>
    /// Stored as given; null is not rejected.
    /// </summary>
    private readonly IDesignTimeConnection connection;

    /// <summary>
    /// Constructs a new instance of the <see cref="PortsConnectedEventArgs"/> class.
    /// </summary>
    /// <param name="connection">The connection that was created.</param>
    public PortsConnectedEventArgs(IDesignTimeConnection connection)
    {
      // The connection may be null; it is not checked.
      this.connection = connection;
    }

    /// <summary>
    /// The connection that was created.
    /// </summary>
    public IDesignTimeConnection Connection
    {
      get { return this.connection; }
    }
  }
}
