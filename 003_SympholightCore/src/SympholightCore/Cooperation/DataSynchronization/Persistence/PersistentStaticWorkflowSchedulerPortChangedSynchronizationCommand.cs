using System;
using System.Xml.Serialization;

namespace SympholightCore.Cooperation.DataSynchronization.Persistence
{
    /// <summary>
    /// A <see cref="PersistentSynchronizationCommand"/> for setting the dirty flag on a static 
    /// <see cref="WorkflowRuntimeStaticDataPort"/> or <see cref="WorkflowRuntimeStaticEventPort"/>
    /// of a <see cref="WorkflowRuntimeStaticScript"/>.
    /// </summary>
    public class PersistentStaticWorkflowSchedulerPortChangedSynchronizationCommand : PersistentSynchronizationCommand
    {
        /// <summary>
        /// The <see cref="System.Guid"/> of the <see cref="WorkflowRuntime.WorkflowRuntimeScript"/> addressed by this <see cref="PersistentSynchronizationCommand"/>.
        /// </summary>
        [XmlAttribute()]
        public System.Guid BlockId;

        /// <summary>
        /// The identifier of the <see cref="WorkflowRuntime.WorkflowRuntimePort"/> whose value gets synchronised by this <see cref="PersistentSynchronizationCommand"/>.
        /// </summary>
        [XmlAttribute()]
        public string PortIdentifier;

        /// <summary>
        /// The new value of the <see cref="WorkflowRuntime.WorkflowRuntimePort"/>.
        /// </summary>
        [XmlAttribute()]
        public bool NeedsSync;

        #region Construction

        /// <summary>
        /// A public parameterless constructor is required by XmlSerializer.
        /// </summary>
        public PersistentStaticWorkflowSchedulerPortChangedSynchronizationCommand() { }

        #endregion // Construction

        /// <inheritdoc />
        public override int GetHashValue()
        {
            // PortIdentifier is used without a null check, so a command without an identifier
            // throws here.
            return this.BlockId.GetHashCode() + this.PortIdentifier.GetHashCode() * 1337 + NeedsSync.GetHashCode();
        }
    }
}
