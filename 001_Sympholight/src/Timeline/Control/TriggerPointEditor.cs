using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Timeline.View;
using Torverex.Content.Model;

namespace Sympholight.Timeline.Control
{
    /// <summary>
    /// The trigger points of the current sequence (<see cref="TimelineTriggerCollection"/>) as
    /// markers on a timeline view. The trigger point move commands suspend its updates while they
    /// change a trigger point and refresh the trigger points afterwards.
    /// </summary>
    internal sealed class TriggerPointEditor
    {
        private readonly TimeLine timeLine;
        private int suspendCount;

        internal TriggerPointEditor(TimeLine timeLine)
        {
            this.timeLine = timeLine;
        }

        /// <summary>
        /// The sequence whose trigger points are shown.
        /// </summary>
        internal DesignTimeContentObject Sequence => TimelineTriggerCollection.Instance.SequenceObject;

        internal void SuspendUpdates()
        {
            suspendCount++;
        }

        internal void ResumeUpdates()
        {
            if (suspendCount > 0)
            {
                suspendCount--;
            }
        }

        /// <summary>
        /// The view of a trigger point (its marker's item), or null when the trigger point is not
        /// one of the current sequence's.
        /// </summary>
        internal TimelineTriggerItem GetTriggerPointView(DesignTimeContentObject triggerPoint)
        {
            return TimelineTriggerCollection.Instance.GetTrigger(triggerPoint);
        }

        /// <summary>
        /// Reads every trigger point's name and position from the show again and redraws the
        /// timeline's stop lines; nothing while updates are suspended.
        /// </summary>
        internal void RefreshTriggerPoints()
        {
            if (suspendCount > 0)
            {
                return;
            }

            foreach (TimelineTriggerItem trigger in TimelineTriggerCollection.Instance.Triggers)
            {
                trigger.Refresh();
            }

            timeLine?.RenderStopPositions();
        }
    }
}
