using System;
using System.Xml.Serialization;

namespace SympholightCore.Cooperation.DataSynchronization.Persistence
{
    /// <summary>
    /// A <see cref="PersistentSynchronizationCommand"/> for setting the value of a 
    /// <see cref="WorkflowRuntimeDataPort"/> or a <see cref="WorkflowRuntimeEventPort"/>.
    /// </summary>
#if !WPF_PROFILE
    [Serializable]
#endif // WPF_PROFILE! 
    public class PersistentWorkflowRuntimeDataPortChangedSynchronizationCommand : PersistentSynchronizationCommand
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
        /// The new value of the <see cref="WorkflowRuntime.WorkflowRuntimePort"/>.
        /// </summary>
        [XmlAttribute()]
        public string NewValue;

        public PersistentWorkflowRuntimeDataPortChangedSynchronizationCommand() { }

        /// <inheritdoc />
        public override int GetHashValue()
        {
            return this.WorkflowRuntimePortIdentifier.GetHashCode() + this.WorkflowRuntimeBlockId.GetHashCode();
        }

        public override int GetSize()
        {
            return base.GetSize() + 32 + WorkflowRuntimePortIdentifier.Length + (NewValue != null ? NewValue.Length : 0); // bytes
        }
    }
}
