namespace Torverex.Base.Backup
{
    using System.Net;

    using Torverex.Base.Events;

    using SympholightCore.Backup;

    /// <summary>
    /// Describes an object that manages the shadowing of the core platform
    /// </summary>
    public interface IBackupManager : IAttributedElement
    {
        /// <summary>
        /// Each settable property here is followed by a change event whose handler is typed like
        /// the property, so subscribers get the value without casting.
        /// </summary>
        bool Enabled { get; set; }

        event AttributeChangedEventHandler<bool> EnabledChanged;

        bool IsMaster { get; set; }

        event AttributeChangedEventHandler<bool> IsMasterChanged;

        /// <summary>
        /// Read-only, unlike IsMaster, which callers can set.
        /// </summary>
        bool IsCorePlatform { get; }

        string ShowFile { get; set; }

        event AttributeChangedEventHandler<string> ShowFileChanged;

        IPAddress PartnerAddress { get; set; }

        event AttributeChangedEventHandler<IPAddress> SlaveAddressChanged;

        /// <summary>
        /// Read-only to callers; subscribe to ConnectionEstablishedChanged rather than polling it.
        /// </summary>
        bool ConnectionEstablished { get; }

        event AttributeChangedEventHandler<bool> ConnectionEstablishedChanged;

        BackupStatus Status { get; }

        event AttributeChangedEventHandler<BackupStatus> StatusChanged;

        /// <summary>
        /// Gets a text describing the current status
        /// </summary>
        string GetStatusString();

        /// <summary>
        /// Sends the internal show file of the core again to the peer
        /// </summary>
        /// <returns>Indicates, if the show file will be sent</returns>
        bool ReuploadShow();

        /// <summary>
        /// Resets the show file on both platforms. This will discard the internal show files
        /// </summary>
        void Reset();

        /// <summary>
        /// Gives the control of the platforms back to the master.
        /// This works only on shadow platform if the master platform really gave over control to the shadow.
        /// Eg the master platform and the shadow platform both have the status <see cref="Backup.BackupStatus.Manually"/> then this will do nothing
        /// </summary>
        bool GiveControlBack();
    }
}
