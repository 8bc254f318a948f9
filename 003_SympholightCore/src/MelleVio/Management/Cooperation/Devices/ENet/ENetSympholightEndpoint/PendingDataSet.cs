using Torverex.Devices.ENet.Protocol;

namespace MelleVio.Management.Cooperation.Devices.ENet.ENetSympholightEndpoint
{
    /// <summary>
    /// The data set a slave took from the master and holds until the agreed apply time.
    /// </summary>
    internal class PendingDataSet
    {
        public bool IsDataSetPending { get; private set; }

        public ENetSympholightPublishDataSet DataSet { get; set; }

        /// <summary>
        /// The last apply time the master suggested for the data set.
        /// </summary>
        public ENetSympholightSuggestTime PublishDataSetRequest { get; set; }

        public void SetDataSetPending(bool pending)
        {
            IsDataSetPending = pending;
        }
    }
}
