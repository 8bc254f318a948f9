using System.Net;
using Torverex.Base.Events;


namespace SympholightCore.Backup
{
    /// <summary>
    /// Interface describing a backup manager.
    /// </summary>
    public interface IBackupManager : IAttributedElement
    {
        /// <summary>
        /// Event triggered after <see cref="Enabled"/> property has changed
        /// </summary>
        event AttributeChangedEventHandler<bool> EnabledChanged;

        /// <summary>
        /// Event triggered after <see cref="IsMaster"/> property has changed
        /// </summary>
        event AttributeChangedEventHandler<bool> IsMasterChanged;

        /// <summary>
        /// Event triggered after <see cref="ShowFile"/> property has changed
        /// </summary>
        event AttributeChangedEventHandler<string> ShowFileChanged;

        /// <summary>
        /// Event triggered after <see cref="PartnerAddress"/> property has changed
        /// </summary>
        event AttributeChangedEventHandler<IPAddress> SlaveAddressChanged;

        /// <summary>
        /// Event triggered after <see cref="ConnectionEstablished"/> property has changed
        /// </summary>
        event AttributeChangedEventHandler<bool> ConnectionEstablishedChanged;

        /// <summary>
        /// Event Triggered after <see cref="Status"/> property has changed
        /// </summary>
        event AttributeChangedEventHandler<BackupStatus> StatusChanged;

        /// <summary>
        /// Gets or sets a value indicating whether the backup system is enabled
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is set to be master
        /// </summary>
        bool IsMaster { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is running on SympholightCore
        /// </summary>
        bool IsCorePlatform { get; }

        /// <summary>
        /// Gets or sets the path to the showfile to be backed up
        /// </summary>
        string ShowFile { get; set; }

        /// <summary>
        /// Gets or sets the backup partner's address
        /// </summary>
        IPAddress PartnerAddress { get; set; }

        /// <summary>
        /// Gets a value indicating whether a connection to the backup partner was established
        /// </summary>
        bool ConnectionEstablished { get; }

        /// <summary>
        /// Gets the current backup status
        /// </summary>
        BackupStatus Status { get; }

        /// <summary>
        /// Gets the current status string for show view
        /// </summary>
        string GetStatusString();

        /// <summary>
        /// Try to re-upload the whole show
        /// </summary>
        /// <returns>false if backup node reports still to be busy</returns>
        bool ReuploadShow();

        /// <summary>
        /// Resets the whole backup manager, e.g. cancels uploading from a different show first
        /// </summary>
        void Reset();

        /// <summary>
        /// Give the control back to the backup master
        /// </summary>
        bool GiveControlBack();
    }
}
