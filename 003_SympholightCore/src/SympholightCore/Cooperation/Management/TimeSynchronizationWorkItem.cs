/*
 * Holds one received ENet message together with the interface it arrived on and the
 * time-synchronization service that will process it. TimeSynchronizationService.EnqueueMessage
 * creates these items so that the three values travel through the message queue as one unit.
 */
using Torverex.Devices.ENet.Protocol;

namespace SympholightCore.Cooperation.Management
{
    internal class TimeSynchronizationWorkItem
    {
        private readonly TimeSynchronizationService timeSynchronization;
        private readonly LiveENet2InterfaceSympholight liveInterface;
        private readonly IENet2Message message;

        /// <summary>
        /// All three references are stored as given and never change afterwards.
        /// </summary>
        public TimeSynchronizationWorkItem(TimeSynchronizationService timeSynchronization, LiveENet2InterfaceSympholight liveInterface, IENet2Message message)
        {
            this.liveInterface = liveInterface;
            this.message = message;
            this.timeSynchronization = timeSynchronization;
        }

        internal TimeSynchronizationService TimeSynchronization
        {
            get { return this.timeSynchronization; }
        }

        internal LiveENet2InterfaceSympholight Interface
        {
            get { return this.liveInterface; }
        }

        internal IENet2Message Message
        {
            get { return this.message; }
        }
    }
}
