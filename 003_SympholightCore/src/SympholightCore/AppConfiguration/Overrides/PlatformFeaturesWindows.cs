using System;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Threading;

namespace SympholightCore.AppConfiguration.Overrides
{
    /// <summary>
    /// The platform features of a Windows PC: as <see cref="PlatformFeatures"/>, and updates
    /// through the application's update (checked and started on the synchronization target).
    /// </summary>
    public sealed class PlatformFeaturesWindows : PlatformFeatures
    {
        private readonly IApplicationUpdate applicationUpdate;
        private readonly ISynchronizationTarget synchronizationTarget;
        private readonly IPathHelper pathHelper;

        public PlatformFeaturesWindows(IApplicationUpdate applicationUpdate, ISynchronizationTarget synchronizationTarget, IPathHelper pathHelper)
        {
            this.applicationUpdate = applicationUpdate;
            this.synchronizationTarget = synchronizationTarget;
            this.pathHelper = pathHelper;
        }

        public override bool CanTriggerUpdate => true;

        public override bool CheckForUpdate()
        {
            return this.applicationUpdate.IsUpdateAvailable();
        }

        public override void TriggerUpdate()
        {
            this.synchronizationTarget.ExecuteSynchronized(() => this.applicationUpdate.CheckForAndPerformUpdate());
        }
    }
}
