using System;
using System.Collections.Generic;
using System.Threading;
using MelleVio.Management.Cooperation.Devices.ENet.ENetSympholightEndpoint;

namespace SympholightCore.Cooperation
{
    /// <summary>
    /// The cooperation module of the render engine: what it set up for cooperative rendering is
    /// torn down by Deinitialize when the cooperation manager resets.
    /// </summary>
    internal class CooperationModule
    {
        private readonly List<Timer> scheduled = new List<Timer>();

        /// <summary>
        /// True after Initialize and until Deinitialize.
        /// </summary>
        internal bool IsInitialized { get; private set; }

        /// <summary>
        /// The apply time on the cooperation's clock the scheduler was prepared for last.
        /// </summary>
        internal ulong ScheduledTime { get; private set; }

        internal void Initialize()
        {
            IsInitialized = true;
        }

        internal void Deinitialize()
        {
            IsInitialized = false;
            lock (scheduled)
            {
                foreach (var timer in scheduled)
                    timer.Dispose();
                scheduled.Clear();
            }
        }

        /// <summary>
        /// Sets the time (on the cooperation's clock) at which the next data set is applied.
        /// </summary>
        internal void PrepareSchedulerForTime(ulong applyTime)
        {
            ScheduledTime = applyTime;
        }

        /// <summary>
        /// The handler applies its pending data set when the cooperation's clock reaches the
        /// apply time (at once when it has passed).
        /// </summary>
        internal void PrepareSchedulerForTime(ulong applyTime, ENetSympholightDataSynchronizationHandlerBase handler)
        {
            ScheduledTime = applyTime;
            var delay = Math.Max(0L, ((long) applyTime - handler.CooperationManager.GlobalClockTime) / 1000L);
            // only the role that agreed the time applies at it
            var role = handler.CurrentRole;
            Timer timer = null;
            timer = new Timer(state =>
            {
                lock (scheduled)
                {
                    if (!scheduled.Remove(timer))
                        return;
                    timer.Dispose();
                }
                if (handler.CurrentRole == role)
                    handler.DoTaskReceivedMessage(applyTime);
            });
            lock (scheduled)
            {
                scheduled.Add(timer);
            }
            timer.Change(delay, Timeout.Infinite);
        }
    }
}
