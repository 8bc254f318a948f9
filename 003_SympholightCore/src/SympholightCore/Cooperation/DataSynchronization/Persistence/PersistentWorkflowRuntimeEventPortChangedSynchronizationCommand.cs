using System;
using System.Xml.Serialization;

namespace SympholightCore.Cooperation.DataSynchronization.Persistence
{
    /// <summary>
    /// A <see cref="PersistentSynchronizationCommand"/> for emitting an event on a 
    /// <see cref="WorkflowRuntimeEventPort"/>.
    /// </summary>
    public class PersistentWorkflowRuntimeEventPortChangedSynchronizationCommand : PersistentSynchronizationCommand
    {
        /// <summary>
        /// The identifier of the <see cref="WorkflowRuntime.WorkflowRuntimePort"/> whose value gets synchronised by this <see cref="PersistentSynchronizationCommand"/>.
        /// </summary>
        [XmlAttribute()]
        public string WorkflowRuntimePortIdentifier;

        /// <summary>
        /// The <see cref="System.Guid"/> of the <see cref="WorkflowRuntime.WorkflowRuntimeScript"/> addressed by this <see cref="PersistentSynchronizationCommand"/>.
        /// </summary>
        [XmlAttribute()]
        public System.Guid WorkflowRuntimeBlockId;

        /// <summary>
        /// A public parameterless constructor is required by XmlSerializer.
        /// </summary>
        public PersistentWorkflowRuntimeEventPortChangedSynchronizationCommand() { }
                        
        /// <inheritdoc />
        public override int GetHashValue()
        {
            // WorkflowRuntimePortIdentifier is used without a null check, so a command without an
            // identifier throws here.
            return this.WorkflowRuntimePortIdentifier.GetHashCode() + this.WorkflowRuntimeBlockId.GetHashCode();
        }

        public override int GetSize()
        {
            // Adds a fixed 32 bytes on top of the base size and counts the identifier at one byte
            // per character. It throws if the identifier is null.
            return base.GetSize() + 32 + WorkflowRuntimePortIdentifier.Length; // bytes
        }
    }
}
