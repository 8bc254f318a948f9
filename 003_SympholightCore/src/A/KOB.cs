using System;
using Torverex.Devices.ENet.Protocol;

namespace A
{
    /// <summary>
    /// Negotiation record for one push change, with the timeout that ends it.
    /// </summary>
    internal class KOB
    {
        #region Values

        /// <summary>
        /// Used to save which TransactionValue we currently negotiate about
        /// </summary>
        internal Int32 TransactionNumber;
        /// <summary>
        /// The latest ENetSympholightPushChange received containing the current Negotiation Parameters.
        /// </summary>
        internal ENetSympholightPushChange                   LatestPushChange;

        internal OOB                                         TimeoutEvent;

        #endregion

        public KOB() { }
    }
}
