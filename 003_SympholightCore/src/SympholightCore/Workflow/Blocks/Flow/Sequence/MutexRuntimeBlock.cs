/*
 * Drives a MutexGroupImpl playable item from workflow inputs. Each run checks which port triggered
 * it and then plays, stops, pauses, continues, steps or jumps through the group's sequences, or
 * updates the loop and auto-advance flags. Those two flags are cached in fields from property
 * creation, port creation, property changes and incoming port values, and they are pushed to the
 * current item whenever one exists. When the base class swaps the item,
 * OnStringConvertablePlayableItemChanged copies the cached flags onto the new one, so settings
 * made before an item existed are kept.
 */
using Torverex.Content.Model;

using Torverex.OldRenderEngine.Sequencer.Engine;
using Torverex.MelleVio;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;

namespace SympholightCore.Workflow.Blocks.Flow.Sequence
{
    internal sealed class MutexRuntimeBlock : PlayableRuntimeBlock<MutexGroupImpl>
    {
        /// <summary>
        /// Cached loop flag. It outlives item swaps, so a replacement item gets the same setting.
        /// </summary>
        private bool _loopGroup;
        /// <summary>
        /// Cached auto-advance flag, kept for the same reason as _loopGroup.
        /// </summary>
        private bool _continueWithNextSequence;

        public MutexRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized creator, RuntimeContent content, Guid blockId, object lastModificationToken, WorkflowScheduleModes scheduleMode, Guid runtimeId, string targetId)
            : base(owner, creator, MutexGroupDescriptor.Descriptor, content, blockId, lastModificationToken, scheduleMode, runtimeId, targetId)
        {
        }

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;

            // Read once into a local, so the null check and the calls below act on the same item
            // even if the field changes.
            var playableItem = _playableItem;

            // With no item, every trigger is ignored and the run still returns true.
            if (playableItem != null)
            {
                if (initiatorDescriptor == MutexGroupDescriptor.Play)
                {
                    playableItem.Play();
                }
                else if (initiatorDescriptor == MutexGroupDescriptor.Stop)
                {
                    playableItem.Stop();
                }
                else if (initiatorDescriptor == MutexGroupDescriptor.Pause)
                {
                    playableItem.Pause();
                }
                else if (initiatorDescriptor == MutexGroupDescriptor.Continue)
                {
                    playableItem.Continue();
                }
                else if (initiatorDescriptor == MutexGroupDescriptor.PreviousSequenceItem)
                {
                    playableItem.PreviousSequence();
                }
                else if (initiatorDescriptor == MutexGroupDescriptor.NextSequenceItem)
                {
                    playableItem.NextSequence();
                }
                else if (initiatorDescriptor == MutexGroupDescriptor.Goto)
                {
                    var itemNumberPort = (RuntimeDataPort<Int64>)initiator;
                    // The port value is 1-based and the group is 0-based, so a value of 3 calls
                    // GotoSequence(2). The long is cast to int before 1 is subtracted.
                    int itemNumber = (int)itemNumberPort.CurrentValue - 1;
                    playableItem.GotoSequence(itemNumber);
                }
                else if (initiatorDescriptor == MutexGroupDescriptor.LoopSequenceProperty.PortDescriptor)
                {
                    var loopSequence = (RuntimeDataPort<Boolean>)initiator;
                    // The cached flag is updated as well, so a later item swap keeps this value.
                    _loopGroup = loopSequence.CurrentValue;
                    playableItem.LoopGroup = loopSequence.CurrentValue;
                }
                else if (initiatorDescriptor == MutexGroupDescriptor.AutoPlayNextSequenceItemProperty.PortDescriptor)
                {
                    var autoPlayNextSeqItem = (RuntimeDataPort<Boolean>)initiator;
                    _continueWithNextSequence = autoPlayNextSeqItem.CurrentValue;
                    playableItem.ContinueWithNextSequence = autoPlayNextSeqItem.CurrentValue;
                }
            }

            return true;
        }

        /// <summary>
        /// Seeds the cached flags from the initial property values, and passes them on at once if
        /// an item already exists.
        /// </summary>
        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);

            if (property.Descriptor == MutexGroupDescriptor.LoopSequenceProperty.PropertyDescriptor)
            {
                var loopGroupProperty = (RuntimeBlockProperty<Boolean>)property;
                _loopGroup = loopGroupProperty.Value;
                var playableItem = _playableItem;
                if (playableItem != null)
                {
                    playableItem.LoopGroup = loopGroupProperty.Value;
                }
            }
            else if (property.Descriptor == MutexGroupDescriptor.AutoPlayNextSequenceItemProperty.PropertyDescriptor)
            {
                var autoPlayNextSeqItemProperty = (RuntimeBlockProperty<Boolean>)property;
                _continueWithNextSequence = autoPlayNextSeqItemProperty.Value;
                var playableItem = _playableItem;
                if (playableItem != null)
                {
                    playableItem.ContinueWithNextSequence = autoPlayNextSeqItemProperty.Value;
                }
            }
        }

        /// <summary>
        /// Seeds the cached flags the same way when a setting is exposed as a port, using the
        /// port's current value.
        /// </summary>
        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);

            if (port.PortDescriptor == MutexGroupDescriptor.LoopSequenceProperty.PortDescriptor)
            {
                var loopSequencePortImpl = (RuntimeDataPort<Boolean>)port;
                _loopGroup = loopSequencePortImpl.CurrentValue;
                var playableItem = _playableItem;
                if (playableItem != null)
                {
                    playableItem.LoopGroup = loopSequencePortImpl.CurrentValue;
                }
            }
            else if (port.PortDescriptor == MutexGroupDescriptor.AutoPlayNextSequenceItemProperty.PortDescriptor)
            {
                var autoPlayNextSeqItemPort = (RuntimeDataPort<Boolean>)port;
                _continueWithNextSequence = autoPlayNextSeqItemPort.CurrentValue;
                var playableItem = _playableItem;
                if (playableItem != null)
                {
                    playableItem.ContinueWithNextSequence = autoPlayNextSeqItemPort.CurrentValue;
                }
            }
        }

        /// <summary>
        /// Keeps the cache and the item in step when a setting is edited as a property.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            if (property.Descriptor == MutexGroupDescriptor.AutoPlayNextSequenceItemProperty.PropertyDescriptor)
            {
                _continueWithNextSequence = (Boolean)property.Value;
                var playableItem = _playableItem;
                if (playableItem != null)
                {
                    playableItem.ContinueWithNextSequence = (Boolean)property.Value;
                }
            }
            else if (property.Descriptor == MutexGroupDescriptor.LoopSequenceProperty.PropertyDescriptor)
            {
                _loopGroup = (Boolean)property.Value;
                var playableItem = _playableItem;
                if (playableItem != null)
                {
                    playableItem.LoopGroup = (Boolean)property.Value;
                }
            }
        }

        /// <summary>
        /// Runs when the item is swapped. A null new item leaves the cache untouched for the next
        /// item.
        /// </summary>
        protected override void OnStringConvertablePlayableItemChanged(MutexGroupImpl oldItem, MutexGroupImpl newItem)
        {
            base.OnStringConvertablePlayableItemChanged(oldItem, newItem);

            if (newItem != null)
            {
                newItem.LoopGroup = _loopGroup;
                newItem.ContinueWithNextSequence = _continueWithNextSequence;
            }
        }
    }
}
