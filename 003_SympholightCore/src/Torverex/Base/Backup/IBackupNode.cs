namespace Torverex.Base.Backup
{
    using System;
    using System.Net;

    /// <summary>
    /// Describes a node that is used in the backup mechanism
    /// </summary>
    public interface IBackupNode : IDisposable
    {
        /// <summary>
        /// Settable, so a node's address can change after the node is created.
        /// </summary>
        IPAddress IpAddress { get; set; }
    }
}
