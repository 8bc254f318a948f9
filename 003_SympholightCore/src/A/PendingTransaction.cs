/*
 * Holds one pending data transaction: a published data set, an optional time suggestion and a
 * command, plus a flag saying whether the data set is still pending.
 */
using System;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.Cooperation.DataSynchronization.Persistence;

namespace A
{
    internal class PendingTransaction
    {
        internal ENetSympholightPublishDataSet             PublishDataSet;
        internal ENetSympholightSuggestTime                SuggestTime;
        internal PersistentSynchronizationCommand          Command;

        private Boolean isDataSetPending;

        #region Values

        internal Boolean IsDataSetPending
        {
            get { return isDataSetPending; }
            private set { isDataSetPending = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Clearing the flag also drops all three references, so a transaction that is not pending
        /// keeps no old messages; setting it leaves them untouched.
        /// </summary>
        internal void SetDataSetPending( Boolean isDataSetPending )
        {
            if( !isDataSetPending )
            {
                this.PublishDataSet = null;
                SuggestTime         = null;
                Command             = null;
            }

            IsDataSetPending = isDataSetPending;
        }

        /// <summary>
        /// A suggested time takes precedence over the data set's own apply time; with neither set,
        /// this throws NullReferenceException.
        /// </summary>
        internal UInt64 GetApplyTime()
        {
            if( SuggestTime != null )
                return SuggestTime.ApplyTime;
            return this.PublishDataSet.ApplyTime;
        }

        #endregion
    }
}
