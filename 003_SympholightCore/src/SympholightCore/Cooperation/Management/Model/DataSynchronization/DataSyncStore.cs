using System;
using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Cooperation.DataSynchronization.Handler.FeatureHandler;

namespace SympholightCore.Cooperation.Management.Model.DataSynchronization
{
    /// <summary>
    /// The data synchronization store of one feature: the data management registers one store per
    /// feature type and forwards affinity changes and resets to it.
    /// </summary>
    internal abstract class DataSyncStore : IDisposable
    {
        protected DataSyncStore(FeatureHandlerType modelType)
        {
            ModelType = modelType;
        }

        /// <summary>
        /// The feature whose data this store synchronizes.
        /// </summary>
        internal FeatureHandlerType ModelType { get; }

        /// <summary>
        /// True while changes of this feature wait to be synchronized.
        /// </summary>
        internal abstract bool IsSynchronizationPending();

        internal abstract void OnCooperationAffinityChanged(ListChangedEventArgs<Guid> e);

        internal abstract void Reset();

        /// <summary>
        /// Handles, on the store's queue, the changes received in the given session.
        /// </summary>
        internal abstract void DoTaskReceivedMessage(ulong sessionChance);

        /// <summary>
        /// Handles, on the store's queue, the state another instance sent.
        /// </summary>
        internal abstract void DoTaskSentMessage(LiveENet2InterfaceSympholight sender, Torverex.Devices.ENet.Protocol.IENet2Message message);

        public virtual void Dispose()
        {
        }
    }
}
