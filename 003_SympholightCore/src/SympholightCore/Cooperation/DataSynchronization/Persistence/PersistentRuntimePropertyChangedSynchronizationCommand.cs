using System;
using System.Xml.Serialization;

namespace SympholightCore.Cooperation.DataSynchronization.Persistence
{
    /// <summary>
    /// A <see cref="PersistentSynchronizationCommand"/> for setting the value of a 
    /// static <see cref="WorkflowRuntimeParameterProperty"/>.
    /// </summary>
#if !WPF_PROFILE
    [Serializable]
#endif // WPF_PROFILE! 
    public class PersistentRuntimePropertyChangedSynchronizationCommand : PersistentSynchronizationCommand
    {
        /// <summary>
        /// The identifier of the <see cref="AbstractProperty"/> whose value gets synchronised by this <see cref="PersistentSynchronizationCommand"/>.
        /// </summary>
        [XmlAttribute()]
        public string RuntimePropertyIdentifier;

        /// <summary>
        /// The <see cref="System.Guid"/> of the <see cref="ContentObject"/> addressed by this <see cref="PersistentSynchronizationCommand"/>.
        /// </summary>
        [XmlAttribute()]
        public System.Guid RuntimeObjectGuid;

        /// <summary>
        /// The new value of the <see cref="WorkflowRuntimeParameterProperty"/>.
        /// </summary>
        [XmlAttribute()]
        public string NewValue;

        public PersistentRuntimePropertyChangedSynchronizationCommand() { }

        /// <inheritdoc />
        public override int GetHashValue()
        {
            return this.RuntimePropertyIdentifier.GetHashCode() + this.RuntimeObjectGuid.GetHashCode();
        }

        public override int GetSize()
        {
            return base.GetSize() + RuntimePropertyIdentifier.Length + (NewValue != null ? NewValue.Length : 0) + 16; // bytes
        }
    }
}
