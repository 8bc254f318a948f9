/*
 * Holds the timeline's trigger points in one shared instance. Load replaces the source list and
 * rebuilds one TimelineTriggerItem per point; AddTrigger and RemoveTrigger edit that list while
 * keeping a set of removed IDs, which GetDeletedTriggerPoints resolves through the loaded
 * sequence's owner and then empties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Timeline.View;
using Torverex.Content.Model;

namespace Sympholight.Timeline.Control
{
    public class TimelineTriggerCollection
    {
        /// <summary>
        /// IDs of the points removed since the last Load or GetDeletedTriggerPoints call; being a
        /// set, a point removed twice is recorded once.
        /// </summary>
        private readonly HashSet<Guid> _removedTriggerPoints = new HashSet<Guid>();
        private List<DesignTimeContentObject> _loadedTriggerPoints = new List<DesignTimeContentObject>();
        private readonly List<TimelineTriggerItem> _triggers = new List<TimelineTriggerItem>();

        private static readonly TimelineTriggerCollection _instance = new TimelineTriggerCollection();
        public static TimelineTriggerCollection Instance {
            get {
                return _instance;
            }
        }
        
        /// <summary>
        /// Gets the sequence object.
        /// </summary>
        /// <value>The sequence object. The sequence that belongs to this track.</value>
        public DesignTimeContentObject SequenceObject { get; private set; }

        internal List<TimelineTriggerItem> Triggers {
            get { return _triggers; }
        }

        /// <summary>
        /// Loads the specified trigger points.
        /// </summary>
        /// <param name="loadedTriggerPoints">The trigger points.</param>
        /// <param name="currentSequence">The current sequence, the trigger point belongs to.</param>
        public void Load(DesignTimeContentObject[] loadedTriggerPoints, DesignTimeContentObject currentSequence)
        {
            SequenceObject = currentSequence;
            _loadedTriggerPoints = new List<DesignTimeContentObject>(loadedTriggerPoints);
            _removedTriggerPoints.Clear();
            RegenerateCache();
        }
        
        public void Clear()
        {
            // Unlike Load, this leaves SequenceObject as it was.
            _loadedTriggerPoints.Clear();
            _removedTriggerPoints.Clear();
            Triggers.Clear();            
        }
        
        /// <summary>
        /// Gets the un-registered / deleted trigger points.
        /// </summary>
        /// <returns>All removed trigger points.</returns>
        public DesignTimeContentObject[] GetDeletedTriggerPoints()
        {
            // Needs a prior Load, because SequenceObject is dereferenced. The array follows the
            // set's enumeration order rather than removal order, and the set is emptied, so a
            // second call returns an empty array.
            DesignTimeContent dtc = SequenceObject.Owner;
            DesignTimeContentObject[] trigger = new DesignTimeContentObject[_removedTriggerPoints.Count];
            int i = 0;
            foreach (Guid guid in _removedTriggerPoints)
            {
                trigger[i] = dtc.Find(guid);
                i++;
            }
            _removedTriggerPoints.Clear();
            return trigger;
        }

        internal void AddTrigger(DesignTimeContentObject dtco)
        {
            // Re-adding a point cancels its pending deletion; duplicates are not checked, so
            // adding the same point twice yields two items.
            Triggers.Add(new TimelineTriggerItem(dtco, null));
            _removedTriggerPoints.Remove(dtco.ID);
        }

        internal void RemoveTrigger(DesignTimeContentObject dtco)
        {
            // The loop walks a snapshot array and removes only the first item with a matching ID.
            TimelineTriggerItem[] ttTriggers = Triggers.ToArray();
            for (int i = 0; i < ttTriggers.Length; i++)
            {
                TimelineTriggerItem trigger = ttTriggers[i];
                if (trigger.TriggerPoint.ID == dtco.ID) {
                    Triggers.Remove(trigger);
                    break;
                }
            }
            // Reached whether or not a trigger matched the ID, so the deletion is always
            // recorded.
            _removedTriggerPoints.Add(dtco.ID);
        }

        /// <summary>
        /// Linear search by ID that returns the first match, or null when none matches.
        /// </summary>
        internal TimelineTriggerItem GetTrigger(DesignTimeContentObject dtco)
        {
            foreach (TimelineTriggerItem trigger in Triggers)
            {
                if (trigger.TriggerPoint.ID == dtco.ID)
                {
                    return trigger;
                }
            }
            return null;
        }

        private void RegenerateCache()
        {
            // Rebuilds the list from the loaded points alone, so items added since the last Load
            // are dropped; each item gets null as its second argument.
            Triggers.Clear();
            foreach (DesignTimeContentObject ctco in _loadedTriggerPoints)
            {
                Triggers.Add(new TimelineTriggerItem(ctco, null));
            }
        }
    }
}
