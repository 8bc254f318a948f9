/*
 * Drives a sequence's cue navigation from a workflow block. RunInternal steps to the next or
 * previous cue, or jumps to the cue number held on the cue input port. Cue changes publish the new
 * cue number on the output port and then fire a changed event, and cue completion fires a
 * completed event. Port cue numbers are 1-based, while the sequence's cue list and its CueChanged
 * index are 0-based. The handlers follow the current sequence through retargeting, content-object
 * replacement and destruction.
 */
using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.Common;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.Sequencer.Engine;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Sequence.SequenceControl
{
    internal sealed class SequenceControlRuntimeBlock : ContentObjectRuntimeBlock<SequenceImpl>
    {
        /// <summary>
        /// Read in RunInternal as the 1-based cue number to jump to.
        /// </summary>
        private readonly RuntimeDataPort<long> _longInOut;
        /// <summary>
        /// Publishes the current cue as a 1-based number.
        /// </summary>
        private readonly RuntimeDataPort<long> _longOut;
        private readonly IRuntimeEventPort _evtCompleted;
        private readonly IRuntimeEventPort _evtChanged;

        public SequenceControlRuntimeBlock(RuntimeWorkflowModel parent, INotifyInitialized blockNotify, RuntimeContent content, Guid workflowBlockId, object bridgeHandle, WorkflowScheduleModes scheduleMode, Guid workflowTemplateId, string targetId)
            : base(parent, blockNotify, SequenceControl.Descriptor, content, workflowBlockId, bridgeHandle, scheduleMode, workflowTemplateId, targetId)
        {
            _longInOut = GetPort<long, long>(SequenceControl.PortSequenceCue);
            _longOut = GetPort<long, long>(SequenceControl.PortSequenceCueOut);

            _evtCompleted = (IRuntimeEventPort)GetPort(SequenceControl.EventSequenceCueCompleted);
            _evtChanged = (IRuntimeEventPort)GetPort(SequenceControl.EventSequenceCueChanged);

            var seq = RuntimeContentObject;
            if (seq != null)
            {
                RegisterSequenceEventHandlers(seq);
            }
        }

        protected override void OnDestroy()
        {
            var seq = RuntimeContentObject;
            if (seq != null)
            {
                UnregisterSequenceEventHandlers(seq);
            }

            base.OnDestroy();
        }

        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            // Unhooks the old sequence before the base call replaces it, then reads
            // RuntimeContentObject again afterwards to hook up the new one.
            var seq = RuntimeContentObject;
            if (seq != null)
            {
                UnregisterSequenceEventHandlers(seq);
            }

            base.OnTargetIdChanged(newTargetId, oldTargetId);

            seq = RuntimeContentObject;
            if (seq != null)
            {
                RegisterSequenceEventHandlers(seq);
            }
        }

        protected override void OnContentObjectChanged(SequenceImpl oldContentObject, SequenceImpl newContentObject)
        {
            base.OnContentObjectChanged(oldContentObject, newContentObject);

            if (oldContentObject != null)
            {
                UnregisterSequenceEventHandlers(oldContentObject);
            }

            if (newContentObject != null)
            {
                RegisterSequenceEventHandlers(newContentObject);
            }
        }

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            var returnValue = false;
            waitingForBlocks = null;

            var seq = RuntimeContentObject;
            if (seq != null)
            {
                returnValue = true;

                // Both the initiator and its descriptor must be set for any navigation to happen;
                // otherwise nothing moves, but true is still returned as long as a sequence is
                // bound.
                if (initiator != null && initiatorDescriptor != null)
                {
                    if (initiatorDescriptor == SequenceControl.PortNextCue)
                    {
                        seq.GoToNextCue();
                    }
                    else if (initiatorDescriptor == SequenceControl.PortPreviousCue)
                    {
                        seq.GoToPreviousCue();
                    }
                    else if (initiatorDescriptor == SequenceControl.PortSequenceCue)
                    {
                        // The long port value is narrowed to int before lookup.
                        GoToCue((int)_longInOut.CurrentValue);
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Accepts only 1..Count. For example, with three cues, index 3 selects cueList[2], while
        /// 0, negatives or 4 do nothing. An entry that is not a SequenceCueImpl is also ignored.
        /// </summary>
        private void GoToCue(int index)
        {
            var cueList = RuntimeContentObject?.GetPropertyValue<CollectionPropertyValue<DesignTimeContentObject>, System.Collections.Generic.IList<RuntimeContentObject>>(Torverex.Content.Model.Sequence.PropertyCues);
            if (cueList != null && index > 0 && index <= cueList.Count)
            {
                if (cueList[index - 1] is SequenceCueImpl cue)
                {
                    RuntimeContentObject?.GoToCue(cue);
                }
            }
        }

        private void OnCueChanged(object sender, ValueEventArgs<int> e)
        {
            // Converts the 0-based index to 1-based, so index 0 publishes 1, matching the
            // numbering GoToCue accepts. The value is set before the event fires, so listeners on
            // the changed event read the new cue.
            _longOut.SetValueFromOwner(this, (long)(e.Value + 1));
            _evtChanged.TriggerEvent();
        }

        private void OnCueCompleted(object sender, EventArgs e)
        {
            _evtCompleted.TriggerEvent();
        }

        private void RegisterSequenceEventHandlers(SequenceImpl seq)
        {
            seq.CueChanged += OnCueChanged;
            seq.CueCompleted += OnCueCompleted;
        }

        private void UnregisterSequenceEventHandlers(SequenceImpl seq)
        {
            seq.CueChanged -= OnCueChanged;
            seq.CueCompleted -= OnCueCompleted;
        }
    }
}
