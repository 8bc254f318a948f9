using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Misc.Runtime
{
    using Math = System.Math;

    /// <summary>
    /// Runtime of the random pulse generator (GlintRandomPulseGenBlockType): while enabled it fires
    /// its event at random times whose mean distance is the Period property (seconds). By default
    /// the distances are exponentially distributed (events independent of each other); with
    /// UseBetaDistribution they follow a Beta(2,2) distribution over zero to twice the period, so
    /// they stay closer to the period.
    /// </summary>
    internal sealed class GlintRandomPulseGenRuntimeBlock : RuntimeBlock
    {
        private readonly RuntimeEventOutPort pulseOut;
        private readonly Random random = new Random();
        private double periodInSeconds;
        private bool useBetaDistribution;

        /// <summary>
        /// Time of the next event in microseconds; zero until the first timer tick schedules one.
        /// </summary>
        private long nextPulseInMicros;

        public GlintRandomPulseGenRuntimeBlock(RuntimeWorkflowModel workflow, INotifyInitialized declarer, Guid instanceId, object owner, WorkflowScheduleModes scheduleModes, Guid scheduleId)
            : base(workflow, declarer, GlintRandomPulseGenBlockType.Type, instanceId, owner, scheduleModes, scheduleId)
        {
            pulseOut = (RuntimeEventOutPort)GetPort(GlintRandomPulseGenBlockType.EventPortDescriptor);
            periodInSeconds = ((RuntimeBlockProperty<double>)GetProperty(GlintRandomPulseGenBlockType.PulsePeriodDescriptor)).Value;
            useBetaDistribution = ((RuntimeBlockProperty<bool>)GetProperty(GlintRandomPulseGenBlockType.UseBetaDistributionDescriptor)).Value;
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            if (property.Descriptor == GlintRandomPulseGenBlockType.PulsePeriodDescriptor)
            {
                periodInSeconds = ((RuntimeBlockProperty<double>)property).Value;
                nextPulseInMicros = 0;
            }
            else if (property.Descriptor == GlintRandomPulseGenBlockType.UseBetaDistributionDescriptor)
            {
                useBetaDistribution = ((RuntimeBlockProperty<bool>)property).Value;
                nextPulseInMicros = 0;
            }
        }

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            return true;
        }

        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
            // The first tick after a start, an enable or a change only draws the first distance.
            if (nextPulseInMicros == 0)
            {
                nextPulseInMicros = eventTimeInMicros + NextDistanceInMicros();
                return;
            }

            if (nextPulseInMicros <= eventTimeInMicros)
            {
                nextPulseInMicros = eventTimeInMicros + NextDistanceInMicros();
                pulseOut.Trigger();
            }
        }

        protected override void OnEnabledChanged(bool newEnabledState)
        {
            if (newEnabledState)
            {
                nextPulseInMicros = 0;
            }
        }

        private long NextDistanceInMicros()
        {
            double seconds;
            if (useBetaDistribution)
            {
                // The middle one of three uniform numbers is Beta(2,2) distributed (mean 0.5).
                double a = random.NextDouble(), b = random.NextDouble(), c = random.NextDouble();
                double median = Math.Max(Math.Min(a, b), Math.Min(Math.Max(a, b), c));
                seconds = 2 * periodInSeconds * median;
            }
            else
            {
                seconds = -periodInSeconds * Math.Log(1 - random.NextDouble());
            }

            return Math.Max(1, (long)(seconds * 1000000));
        }
    }
}
