/*
 * Binds a workflow block to a sequence content object so the workflow can drive its playback and
 * opacity and observe them. RunInternal maps each input port to a Play, Stop, Pause, Resume,
 * finish or opacity change on the sequence. Two output ports mirror the sequence's opacity and
 * playback state; they are refreshed on construction, on retargeting, on content-object
 * replacement, on port connection and whenever either property changes. The sequence's started,
 * stopped, paused, resumed and completed events are forwarded to matching event ports. Handlers
 * are attached to whichever sequence is current and are detached before it is replaced or the
 * block is destroyed.
 */
using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.Common;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Torverex.Scripting.Compatibility;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Render.SequenceControl
{
    internal sealed class SequenceControlRuntimeBlock : ContentObjectRuntimeBlock<SequenceImpl>
    {
        /// <summary>
        /// Publishes the sequence opacity, widened from the float property value to double.
        /// </summary>
        private readonly RuntimeDataPort<double> _doubleOut;
        /// <summary>
        /// Publishes the sequence playback state as a long.
        /// </summary>
        private readonly RuntimeDataPort<long> _longOut;

        public SequenceControlRuntimeBlock(RuntimeWorkflowModel parent, INotifyInitialized blockNotify, RuntimeContent content, Guid workflowBlockId, object bridgeHandle, WorkflowScheduleModes scheduleMode, Guid workflowTemplateId, string targetId)
            : base(parent, blockNotify, SequenceControl.Descriptor, content, workflowBlockId, bridgeHandle, scheduleMode, workflowTemplateId, targetId)
        {
            // Lifecycle events are hooked up first so the Started, Stopped and similar event ports
            // fire for the bound sequence from construction onwards.
            if (RuntimeContentObject != null)
            {
                RegisterSequenceEventHandlers(RuntimeContentObject);
            }
            if (RuntimeContentObject != null)
            {
                RuntimeContentObject.PropertyChanged += OnContentPropertyChanged;
            }

            _doubleOut = GetPort<double, double>(SequenceControl.PortOpacityOut);
            // Seeds the output with the current opacity, or 0 when no sequence is bound, so
            // downstream readers have a value before any change arrives.
            _doubleOut.SetValueFromOwner(this, RuntimeContentObject != null ? RuntimeContentObject.Opacity : 0.0f);

            _longOut = GetPort<long, long>(SequenceControl.PortPlaybackState);
            // Seeds the playback state the same way, falling back to the default PlaybackState
            // when no sequence is bound.
            _longOut.SetValueFromOwner(this, RuntimeContentObject != null ? RuntimeContentObject.GetPropertyValue<PlaybackState, PlaybackState>(Torverex.Content.Model.Sequence.PropertyPlaybackState) : default(PlaybackState));
        }

        /// <summary>
        /// Detaches both handler sets before base teardown, so the sequence keeps no reference back
        /// to a destroyed block.
        /// </summary>
        protected override void OnDestroy()
        {
            if (RuntimeContentObject != null)
            {
                UnregisterSequenceEventHandlers(RuntimeContentObject);
            }
            if (RuntimeContentObject != null)
            {
                RuntimeContentObject.PropertyChanged -= OnContentPropertyChanged;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Called when an input port fires, and initiatorDescriptor identifies which port it was.
        /// Returns false only when no sequence is bound; any other descriptor, recognised or not,
        /// yields true.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            var returnValue = false;
            waitingForBlocks = null;

            if (RuntimeContentObject != null)
            {
                returnValue = true;

                if (initiatorDescriptor == SequenceControl.PortOpacity)
                {
                    // Pulls the opacity from upstream and narrows it from double to float. If
                    // upstream blocks are not ready, waitingForBlocks is filled and returned to
                    // the caller, and the sequence is left unchanged.
                    var opacity = (float)GetValue<double, double>(SequenceControl.PortOpacity, out waitingForBlocks);
                    if (waitingForBlocks == null)
                    {
                        RuntimeContentObject.Opacity = opacity;
                    }
                }
                else if (initiatorDescriptor == SequenceControl.PortPlay)
                {
                    RuntimeContentObject.Play();
                }
                else if (initiatorDescriptor == SequenceControl.PortStop)
                {
                    RuntimeContentObject.Stop();
                }
                else if (initiatorDescriptor == SequenceControl.PortPause)
                {
                    RuntimeContentObject.Pause();
                }
                else if (initiatorDescriptor == SequenceControl.PortResume)
                {
                    RuntimeContentObject.Resume();
                }
                else if (initiatorDescriptor == SequenceControl.PortFinish)
                {
                    // Finishing goes through the SetFinish flag rather than a dedicated method
                    // like the other commands.
                    RuntimeContentObject.SetFinish(true);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// The old sequence must be unhooked before the base call, because afterwards
        /// RuntimeContentObject resolves the new target and the old one can no longer be reached.
        /// </summary>
        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            if (RuntimeContentObject != null)
            {
                UnregisterSequenceEventHandlers(RuntimeContentObject);
            }

            base.OnTargetIdChanged(newTargetId, oldTargetId);

            if (RuntimeContentObject != null)
            {
                RegisterSequenceEventHandlers(RuntimeContentObject);

                // Re-seeds both outputs so downstream blocks see the newly targeted sequence's
                // state right away.
                _doubleOut.SetValueFromOwner(this, RuntimeContentObject != null ? RuntimeContentObject.Opacity : 0.0f);
                _longOut.SetValueFromOwner(this, RuntimeContentObject != null ? RuntimeContentObject.GetPropertyValue<PlaybackState, PlaybackState>(Torverex.Content.Model.Sequence.PropertyPlaybackState) : default(PlaybackState));
            }
        }

        /// <summary>
        /// Moves both the lifecycle handlers and the PropertyChanged handler from the old sequence
        /// to the new one, then republishes opacity and playback state read through the property
        /// system.
        /// </summary>
        protected override void OnContentObjectChanged(SequenceImpl oldContentObject, SequenceImpl newContentObject)
        {
            base.OnContentObjectChanged(oldContentObject, newContentObject);

            if (oldContentObject != null)
            {
                UnregisterSequenceEventHandlers(oldContentObject);
                oldContentObject.PropertyChanged -= OnContentPropertyChanged;
            }

            if (newContentObject != null)
            {
                RegisterSequenceEventHandlers(newContentObject);
                newContentObject.PropertyChanged += OnContentPropertyChanged;

                _doubleOut.SetValueFromOwner(this, newContentObject.GetPropertyValue<float, float>(Torverex.Content.Model.Sequence.PropertyOpacity));
                _longOut.SetValueFromOwner(this, newContentObject.GetPropertyValue<PlaybackState, PlaybackState>(Torverex.Content.Model.Sequence.PropertyPlaybackState));
            }
        }

        /// <summary>
        /// When an output port gains a connection, its current value is pushed again so the new
        /// downstream port receives it immediately instead of waiting for the next property change.
        /// </summary>
        protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
        {
            base.OnPortConnected(connection);

            if (RuntimeContentObject != null)
            {
                if (connection.OutPort.PortDescriptor == _doubleOut.PortDescriptor)
                {
                    _doubleOut.SetValueFromOwner(this, RuntimeContentObject.GetPropertyValue<float, float>(Torverex.Content.Model.Sequence.PropertyOpacity));
                }
                else if (connection.OutPort.PortDescriptor == _longOut.PortDescriptor)
                {
                    _longOut.SetValueFromOwner(this, RuntimeContentObject.GetPropertyValue<PlaybackState, PlaybackState>(Torverex.Content.Model.Sequence.PropertyPlaybackState));
                }
            }
        }

        private void OnContentPropertyChanged(object sender, ValueEventArgs<RuntimeProperty> e)
        {
            // Notifications whose owner is not the currently bound sequence are ignored.
            if (RuntimeContentObject == e.Value.OwnerObject)
            {
                if (e.Value.Description == Torverex.Content.Model.Sequence.PropertyOpacity)
                {
                    // The casts assume opacity is a float property and playback state is a
                    // PlaybackState property.
                    var p = (RuntimeProperty<float>)e.Value;
                    _doubleOut.SetValueFromOwner(this, p.Value);
                }
                else if (e.Value.Description == Torverex.Content.Model.Sequence.PropertyPlaybackState)
                {
                    var p = (RuntimeProperty<PlaybackState>)e.Value;
                    _longOut.SetValueFromOwner(this, p.Value);
                }
            }
        }

        /// <summary>
        /// Each lifecycle handler looks up its event port on every call. The `as` cast and
        /// null-conditional call mean a missing or non-event port is skipped silently.
        /// </summary>
        private void OnSequencerStarted(object sender, EventArgs e)
        {
            var block = GetPort(SequenceControl.EventStarted) as IRuntimeEventPort;
            block?.TriggerEvent();
        }

        private void OnSequencerStopped(object sender, EventArgs e)
        {
            var block = GetPort(SequenceControl.EventStopped) as IRuntimeEventPort;
            block?.TriggerEvent();
        }

        private void OnSequencerPaused(object sender, EventArgs e)
        {
            var block = GetPort(SequenceControl.EventPaused) as IRuntimeEventPort;
            block?.TriggerEvent();
        }

        private void OnSequencerResumed(object sender, EventArgs e)
        {
            var block = GetPort(SequenceControl.EventResumed) as IRuntimeEventPort;
            block?.TriggerEvent();
        }

        private void OnSequencerCompleted(object sender, EventArgs e)
        {
            var block = GetPort(SequenceControl.EventCompleted) as IRuntimeEventPort;
            block?.TriggerEvent();
        }

        /// <summary>
        /// Register and Unregister must stay mirror images: every += here needs a matching -=
        /// below, or the old sequence keeps calling into this block.
        /// </summary>
        private void RegisterSequenceEventHandlers(SequenceImpl seq)
        {
            seq.Started += OnSequencerStarted;
            seq.Stopped += OnSequencerStopped;
            seq.Paused += OnSequencerPaused;
            seq.Resumed += OnSequencerResumed;
            seq.Completed += OnSequencerCompleted;
        }

        private void UnregisterSequenceEventHandlers(SequenceImpl seq)
        {
            seq.Started -= OnSequencerStarted;
            seq.Stopped -= OnSequencerStopped;
            seq.Paused -= OnSequencerPaused;
            seq.Resumed -= OnSequencerResumed;
            seq.Completed -= OnSequencerCompleted;
        }
    }
}
