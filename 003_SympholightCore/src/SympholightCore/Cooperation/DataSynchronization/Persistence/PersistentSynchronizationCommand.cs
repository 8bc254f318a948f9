using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace SympholightCore.Cooperation.DataSynchronization.Persistence
{
    /// <summary>
    /// A command with the purpose of synchronising a change in data value.
    /// </summary>
#if !WPF_PROFILE
    [Serializable]
#endif // WPF_PROFILE! 
    [XmlInclude(typeof(PersistentStaticWorkflowSchedulerPortChangedSynchronizationCommand))]
    [XmlInclude(typeof(PersistentWorkflowRuntimeDataPortChangedSynchronizationCommand))]
    [XmlInclude(typeof(PersistentRuntimePropertyChangedSynchronizationCommand))]
    [XmlInclude(typeof(PersistentStaticWorkflowSchedulerBlockChangedSynchronizationCommand))]
    [XmlInclude(typeof(PersistentWorkflowRuntimeEventPortChangedSynchronizationCommand))]
    public abstract class PersistentSynchronizationCommand
    {
        /// <summary>
        /// The version of the serialisation format.
        /// </summary>
        [XmlAttribute()]
        public int Version;

        /// <summary>
        /// The time stamp of this data synchronisation's command change.
        /// </summary>
        [XmlAttribute()]
        public ulong Timestamp;

        /// <summary>
        /// The <see cref="System.Guid"/> of the publishing Sympholight service.
        /// </summary>
        [XmlAttribute()]
        public System.Guid Publisher;

        /// <summary>
        /// Parameterless constructor needed for XML Serialization
        /// </summary>
        protected PersistentSynchronizationCommand() { }

        /// <summary>
        /// Calls  <see cref="GetHashCode()"/> on the addressed content object.
        /// </summary>
        /// <returns></returns>
        public abstract int GetHashValue();
        
        /// <summary>
        /// Estimate the object's memory consumption
        /// </summary>
        /// <returns>Estimated memory consumption in bytes</returns>
        public virtual int GetSize()
        {
            return Marshal.SizeOf(typeof(int)) + Marshal.SizeOf(typeof(ulong)) + Marshal.SizeOf(typeof(System.Guid));
        }
    }
}
