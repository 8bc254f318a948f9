using Torverex.Devices.ENet.Protocol;

namespace SympholightCore.Cooperation.Management.Model.DataSynchronization
{
    /// <summary>
    /// This class handles individual tasks in the QueueTaskManager by implementing ITask Interface
    /// </summary>
    internal class ReceivedMessageQueueTask : IQueueTask
    {
        private readonly DataSyncStore _store;
        /// <summary>
        /// Value handed unchanged to the store when the task runs on the worker thread.
        /// </summary>
        private readonly ulong _sessionChance;

        /// <summary>
        /// Constructor that sets up member variables for tasks.
        /// </summary>
        /// <param name="store"></param>
        /// <param name="sessionChance"></param>
        internal ReceivedMessageQueueTask(DataSyncStore store, ulong sessionChance)
        {
            _store = store;
            _sessionChance = sessionChance;
        }

        /// <summary>
        /// Method that is used in the QueueTaskManager
        /// to perform tasks.
        /// </summary>
        public void DoTask()
        {
            // Runs on the QueueTaskManager worker thread, not on the thread that queued it.
            _store.DoTaskReceivedMessage(_sessionChance);
        }
    }

    /// <summary>
    /// This class handles individual tasks in the QueueTaskManager by implementing ITask Interface
    /// </summary>
    internal class SentStateQueueTask : IQueueTask
    {
        /// <summary>
        /// Holds the sender and message so the store can handle them later on the worker thread.
        /// </summary>
        private readonly DataSyncStore _store;
        private readonly LiveENet2InterfaceSympholight _sender;
        private readonly IENet2Message _message;

        /// <summary>
        /// Constructor that sets up member variables for tasks.
        /// </summary>
        /// <param name="store"></param>
        /// <param name="sender"></param>
        /// <param name="message"></param>
        internal SentStateQueueTask(DataSyncStore store, LiveENet2InterfaceSympholight sender, IENet2Message message)
        {
            _store = store;
            _sender = sender;
            _message = message;
        }

        /// <summary>
        /// Method that is used in the QueueTaskManager to perform tasks.
        /// </summary>
        public void DoTask()
        {
            // Runs on the worker thread; the message is kept by reference until then.
            _store.DoTaskSentMessage(_sender, _message);
        }
    }
}
