/*
 * Applies values that arrive on a sequence renderer block's input ports to the sequence the block
 * renders. The base ContentObjectRenderer gets the block type, content, target and start-seek
 * position from the constructor and supplies RenderableObject. RunInternal then checks which
 * SequenceRendererType descriptor started the run and writes position, excluded collection,
 * priority, looping or start position onto that sequence.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.Model;
using SympholightCore.Workflow.Engine;
using Torverex.OldRenderEngine.Sequencer.Engine;

namespace SympholightCore.Workflow.Blocks.Outputs
{
    internal sealed class SequenceRenderer : ContentObjectRenderer<SequenceImpl>
    {
        public SequenceRenderer(RuntimeWorkflowModel model, INotifyInitialized notificationCallback, RuntimeContent content, System.Guid id, object targetId, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleMode, System.Guid targetCollectionId, string positionToSeekOnStart)
            : base(model, notificationCallback, SequenceRendererType.Type, content, id, targetId, scheduleMode, targetCollectionId, positionToSeekOnStart)
        {
        }

        /// <summary>
        /// Returns false only when there is no renderable sequence. Otherwise it reports a run even
        /// when no port started it or no descriptor matched. It never waits on other blocks.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            bool executed = false;
            waitingForBlocks = null;

            var sequence = RenderableObject;
            if (sequence != null)
            {
                executed = true;

                if (initiator != null && initiatorDescriptor != null)
                {
                    // The descriptor is typed as object, so == compares references and only the
                    // static instances from SequenceRendererType match. The cast below throws if
                    // the initiator is not a port of the matching value type.
                    if (initiatorDescriptor == SequenceRendererType.iosInPosition)
                    {
                        var positionPort = (RuntimeDataPort<long>)initiator;
                        // The port value is multiplied by 1000 before it reaches the sequence, so
                        // 2500 on the port sets Position to 2,500,000. The start position below
                        // uses the same scale.
                        sequence.Position = positionPort.CurrentValue * 1000;             
                    }
                    else if (initiatorDescriptor == SequenceRendererType.iosInExcludeCollection)
                    {
                        var collectionPort = (RuntimeDataPort<long>)initiator;
                        // The long is narrowed to int, so values outside the int range do not
                        // arrive unchanged. Priority below is narrowed the same way.
                        sequence.SetPropertyValue(Torverex.Content.Model.Sequence.PropertyExcludeCollection, (int)collectionPort.CurrentValue);
                    }
                    else if (initiatorDescriptor == SequenceRendererType.iosInPriority)
                    {
                        var priorityPort = (RuntimeDataPort<long>)initiator;
                        RenderableObject.Priority = (int)priorityPort.CurrentValue;
                    }
                    else if (initiatorDescriptor == SequenceRendererType.iosInLoop)
                    {
                        var loopPort = (RuntimeDataPort<bool>)initiator;
                        sequence.IsLooping = loopPort.CurrentValue;
                    }
                    else if (initiatorDescriptor == SequenceRendererType.iosInSetStartPosition)
                    {
                        var setStarPos = (RuntimeDataPort<long>)initiator;
                        RenderableObject.StartPosition = setStarPos.CurrentValue * 1000;
                    }
                }
            }

            return executed;
        }
    }
}
