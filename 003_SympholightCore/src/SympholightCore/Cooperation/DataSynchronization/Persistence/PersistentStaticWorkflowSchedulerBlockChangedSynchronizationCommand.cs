using System;
using System.Xml.Serialization;

namespace SympholightCore.Cooperation.DataSynchronization.Persistence
{
    /// <summary>
    /// A <see cref="PersistentSynchronizationCommand"/> for a workflow that is created on a 
    /// running system that contains a script that should be added to the scheduler process 
    /// at a given time.
    /// </summary>
#if !WPF_PROFILE
    [Serializable]
#endif // WPF_PROFILE! 
    public class PersistentStaticWorkflowSchedulerBlockChangedSynchronizationCommand : PersistentSynchronizationCommand
    {
        #region Construction and initialization

        public PersistentStaticWorkflowSchedulerBlockChangedSynchronizationCommand() { }

        #endregion // Construction and initialization

        #region Fields

        /// <summary>
        /// The <see cref="System.Guid"/> of the <see cref="ContentObject"/> that is the <see cref="WorkflowRuntime.WorkflowRuntimeScript"/>.
        /// </summary>
        [XmlAttribute()]
        public System.Guid BlockId;

        /// <summary>
        /// The <see cref="System.Guid"/> of the scheduling instance.
        /// </summary>
        [XmlAttribute()]
        public System.Guid ScheduleInstanceId;

        #endregion // Fields

        #region Methods

        public override int GetHashValue()
        {
            return this.BlockId.GetHashCode() + this.ScheduleInstanceId.GetHashCode();
        }

        public override int GetSize()
        {
            return base.GetSize() + 2 * 16; // bytes
        }

        #endregion // Methods
    }
}
