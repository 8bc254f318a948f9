using System;
using System.Net;

namespace SympholightCore.Backup
{
    /// <summary>
    /// Interface for backup nodes
    /// </summary>
    public interface IBackupNode : IDisposable
    {
        /// <summary>
        /// Gets or sets the node's master IP address
        /// </summary>
        IPAddress IpAddress { get; set; }
    }
}
