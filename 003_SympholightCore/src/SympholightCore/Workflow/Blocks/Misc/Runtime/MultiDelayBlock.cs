/*
 * Runs a sequence of timed stages: a trigger starts stage 0, and each stage, in the order of the
 * trigger-indices property, holds for its own number of seconds before the next one begins. While
 * a stage runs, its state output is true and all others are false, its started event fires, and
 * the shared value output carries that stage's value input. UpdateTriggerIndices builds the stages
 * from properties or ports whose identifiers end in the stage's index, and later property, port
 * and input changes reach a stage through holdTimePropertyIndices. OnTimerElapsed compares
 * DateTime.Now with endOfDelay to advance, and after the last stage it clears isActive and fires
 * the elapsed event. The retrigger behavior property decides what a trigger does while a sequence
 * is already running.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Utils;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Runtime
{
    /// <summary>
    /// Built once as the shared Instance for MultiDelayBlock.Type; each CreateRuntimeBlock call
    /// returns a new MultiDelayRuntimeBlock.
    /// </summary>
    internal sealed class MultiDelayBlockFactory : RuntimeBlockFactory
    {
        /// <summary>
        /// The singleton instance of this factory.
        /// </summary>
        public static MultiDelayBlockFactory Instance = new MultiDelayBlockFactory();

        /// <summary>Hidden <c>ctor</c>. Must set base class attribute accordingly.</summary>
        private MultiDelayBlockFactory()
            : base(MultiDelayBlock.Type)
        { }

        /// <summary>Creates a runtime instance of a delay block.</summary>
        /// <returns>instance of <see cref="MultiDelayRuntimeBlock"/></returns>
        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflow, INotifyInitialized declarer, Guid instanceId, object owner, WorkflowScheduleModes scheduleModes, Guid scheduleId)
        {
            return new MultiDelayRuntimeBlock(workflow, declarer, instanceId, owner, scheduleModes, scheduleId, null);
        }
    }

    internal sealed partial class MultiDelayRuntimeBlock : RuntimeBlock
    {
        private RuntimeDataPort valueOutputPort;
        private RuntimeEventOutPort elapsedPort;
        /// <summary>
        /// Read by RunInternal on every trigger to choose between restarting, extending, queueing
        /// one repeat or ignoring.
        /// </summary>
        private readonly RuntimeBlockProperty<RetriggerBehavior> retriggerBehavior;
        /// <summary>
        /// One entry per stage, in the order of the trigger-indices array; UpdateTriggerIndices
        /// rebuilds it from scratch.
        /// </summary>
        private readonly List<HoldTimeValue> holdTimeValues;
        /// <summary>
        /// Position in holdTimeValues of the running stage; StartDelay and the end of a sequence
        /// reset it to 0.
        /// </summary>
        private int activeStageIndex;
        /// <summary>
        /// Wall-clock end of the running stage, compared with DateTime.Now and not with the timer's
        /// eventTimeInMicros.
        /// </summary>
        private DateTime endOfDelay;
        /// <summary>
        /// Set by the LoopOnce behavior when a trigger arrives mid-sequence, so the sequence starts
        /// once more after its last stage.
        /// </summary>
        private bool loopOnce;
        /// <summary>
        /// True while a sequence runs; OnTimerElapsed does nothing while it is false.
        /// </summary>
        private bool isActive;
        /// <summary>
        /// Maps the index in an identifier suffix to a position in holdTimeValues; for trigger
        /// indices [3, 7] it holds 3→0 and 7→1.
        /// </summary>
        private readonly Dictionary<int, int> holdTimePropertyIndices;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Cleared after the base teardown so any later timer tick finds no running sequence.
            isActive = false;
        }

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;

            if (initiatorDescriptor == MultiDelayBlock.TriggerPort)
            {
                switch (retriggerBehavior.Value)
                {
                    // Restart drops the running stage's state output and begins again at stage 0.
                    case RetriggerBehavior.Restart:
                        if (isActive && holdTimeValues.Count > activeStageIndex)
                        {
                            holdTimeValues[activeStageIndex].stateOut.SetValueFromOwner(this, false);
                        }
                        StartDelay();
                        break;
                    case RetriggerBehavior.RestartLastTrigger:
                        // While running, the current stage gets a fresh full hold time from now
                        // without going back to stage 0, and its started event fires again; when
                        // idle, a new sequence starts.
                        if (isActive && holdTimeValues.Count > activeStageIndex)
                        {
                            endOfDelay = DateTime.Now.AddSeconds(holdTimeValues[activeStageIndex].holdTimeInSeconds);
                            if (holdTimeValues[activeStageIndex].startedPort is RuntimeEventOutPort delayTimeRemainingOutput)
                            {
                                delayTimeRemainingOutput.Fire();
                            }
                        }
                        else
                        {
                            StartDelay();
                        }
                        break;
                    case RetriggerBehavior.LoopOnce:
                        // An idle block starts at once; a trigger while running only marks one
                        // repeat, and several triggers during one run still give a single repeat.
                        if (!isActive)
                        {
                            StartDelay();
                            loopOnce = false;
                        }
                        else
                        {
                            loopOnce = true;
                        }
                        break;
                    case RetriggerBehavior.Ignore:
                        // Triggers that arrive while a sequence runs are dropped.
                        if (!isActive)
                        {
                            StartDelay();
                        }
                        break;
                }
            }
            else if (initiatorDescriptor is DataPortDescriptor delayConfigDataPortDescriptor)
            {
                // The suffix after the prefix from EncodedStrings.Get(78530) is the stage's
                // trigger index. The new hold time is only stored: a running stage keeps its
                // endOfDelay, and the value applies the next time that stage starts.
                if (delayConfigDataPortDescriptor.Identifier.StartsWith(EncodedStrings.Get(78530), StringComparison.Ordinal))
                {
                    double holdTimeInSeconds = ((RuntimeDataPort<double>)initiator).CurrentValue;
                    if (holdTimeInSeconds < 0)
                    {
                        throw new ArgumentOutOfRangeException(delayConfigDataPortDescriptor.DisplayName, holdTimeInSeconds, EncodedStrings.Get(110539));
                    }

                    if (int.TryParse(delayConfigDataPortDescriptor.Identifier.Substring(EncodedStrings.Get(78530).Length), out int holdTimeIndex))
                    {
                        // The out variable here is a local stage position that hides the field of
                        // the same name; the field is left unchanged.
                        if (this.holdTimePropertyIndices.TryGetValue(holdTimeIndex, out int activeStageIndex) && holdTimeValues.Count > activeStageIndex)
                        {
                            holdTimeValues[activeStageIndex].holdTimeInSeconds = holdTimeInSeconds;
                        }
                    }
                }
                else if (delayConfigDataPortDescriptor.Identifier.StartsWith(EncodedStrings.Get(76974), StringComparison.Ordinal) && isActive)
                {
                    // The changed value reaches the output only when its index maps to the running
                    // stage.
                    if (int.TryParse(delayConfigDataPortDescriptor.Identifier.Substring(EncodedStrings.Get(76974).Length), out int valueIndex) && this.holdTimePropertyIndices.TryGetValue(valueIndex, out int activeStageIndex) && activeStageIndex == this.activeStageIndex && holdTimeValues.Count > this.activeStageIndex)
                    {
                        valueOutputPort.SetValueFromOwner(this, holdTimeValues[activeStageIndex].valueInput.CurrentValue);
                    }
                }
            }

            // Timing comes from OnTimerElapsed, so this call never asks to be rescheduled.
            blockRequestedReschedule = false;
            return true;
        }

        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);

            if (property.Descriptor == MultiDelayBlock.TriggerIndices)
            {
                UpdateTriggerIndices(property);
            }
            else if (property.Descriptor.Identifier.StartsWith(EncodedStrings.Get(78530), StringComparison.Ordinal) && holdTimePropertyIndices.Count > 0)
            {
                int holdTimeIndex = ParseIndex(property.Descriptor.Identifier, EncodedStrings.Get(78530));
                if (holdTimePropertyIndices.TryGetValue(holdTimeIndex, out int propIndex))
                {
                    holdTimeValues[propIndex].holdTimeInSeconds = ((RuntimeBlockProperty<double>)property).Value;
                }
            }
            else if (property.Descriptor.Identifier.StartsWith(EncodedStrings.Get(76974), StringComparison.Ordinal) && holdTimePropertyIndices.Count > 0)
            {
                int valueIndex = ParseIndex(property.Descriptor.Identifier, EncodedStrings.Get(76974));
                if (holdTimePropertyIndices.TryGetValue(valueIndex, out int propIndex))
                {
                    HoldTimeValue holdTimeValue = holdTimeValues[propIndex];
                    // The property becomes the stage's value source, and valueInput is cleared
                    // because OnTimerElapsed checks valueInput first.
                    holdTimeValue.valueInput = null;
                    holdTimeValue.valueInputProperty = property;
                }
            }
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            if (property.Descriptor == MultiDelayBlock.TriggerIndices)
            {
                UpdateTriggerIndices(property);
            }
            else if (property.Descriptor.Identifier.StartsWith(EncodedStrings.Get(78530), StringComparison.Ordinal) && holdTimePropertyIndices.Count > 0)
            {
                int holdTimeIndex = ParseIndex(property.Descriptor.Identifier, EncodedStrings.Get(78530));
                // A changed hold time is stored for the stage's next start and does not move a
                // running endOfDelay.
                if (holdTimeIndex >= 0 && this.holdTimePropertyIndices.ContainsKey(holdTimeIndex))
                {
                    holdTimeValues[this.holdTimePropertyIndices[holdTimeIndex]].holdTimeInSeconds = ((RuntimeBlockProperty<double>)property).Value;
                }
            }
            else if (property.Descriptor.Identifier.StartsWith(EncodedStrings.Get(76974), StringComparison.Ordinal) && holdTimePropertyIndices.Count > 0)
            {
                int valueIndex = ParseIndex(property.Descriptor.Identifier, EncodedStrings.Get(76974));
                // A changed value property goes to the output at once only if its stage is the
                // running one; otherwise the value is read when that stage starts.
                if (valueIndex >= 0 && holdTimePropertyIndices.TryGetValue(valueIndex, out int propIndex) && propIndex == activeStageIndex && isActive)
                {
                    valueOutputPort.SetValueFromOwner(this, ((RuntimeBlockProperty<object>)property).Value);
                }
            }
        }

        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);

            if (port.PortDescriptor == MultiDelayBlock.ValueOutPort)
            {
                valueOutputPort = (RuntimeDataPort)port;
            }
            else if (port.PortDescriptor == MultiDelayBlock.ElapsedPort)
            {
                elapsedPort = (RuntimeEventOutPort)port;
            }
            else if (port.PortDescriptor.Identifier.StartsWith(EncodedStrings.Get(78530), StringComparison.Ordinal))
            {
                RuntimeDataPort<double> holdTimeInPort = (RuntimeDataPort<double>)port;
                int holdTimeIndex = ParseIndex(holdTimeInPort.PortDescriptor.Identifier, EncodedStrings.Get(78530));
                // The lookup fails while no stages exist yet; CreateHoldTimeValue then reads the
                // port when the stages are built.
                if (holdTimePropertyIndices.TryGetValue(holdTimeIndex, out int propIndex) && propIndex >= 0 && propIndex < holdTimeValues.Count)
                {
                    holdTimeValues[propIndex].holdTimeInSeconds = holdTimeInPort.CurrentValue;
                }
            }
            else if (port.PortDescriptor.Identifier.StartsWith(EncodedStrings.Get(76974), StringComparison.Ordinal))
            {
                RuntimeDataPort valueInPort = (RuntimeDataPort)port;
                int valueIndex = ParseIndex(valueInPort.PortDescriptor.Identifier, EncodedStrings.Get(76974));
                if (holdTimePropertyIndices.TryGetValue(valueIndex, out int propIndex) && propIndex >= 0 && propIndex < holdTimeValues.Count)
                {
                    HoldTimeValue holdTimeValue = holdTimeValues[propIndex];
                    // The port becomes the value source, and valueInputProperty is cleared because
                    // StartDelay checks the property first.
                    holdTimeValue.valueInput = valueInPort;
                    holdTimeValue.valueInputProperty = null;
                }
            }
        }

        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
            // Advances only while running and only once the current stage's end has passed;
            // eventTimeInMicros is not used.
            if (isActive && DateTime.Now > endOfDelay)
            {
                activeStageIndex++;
                // Stepping past the last position (index equal to Count) ends the sequence in the
                // else branch.
                if (activeStageIndex < holdTimeValues.Count)
                {
                    endOfDelay = DateTime.Now.AddSeconds(holdTimeValues[activeStageIndex].holdTimeInSeconds);
                    this.UpdateStageOutputs();
                    if (holdTimeValues[activeStageIndex].valueInput != null)
                    {
                        // An exception from reading or setting the value is swallowed, so the
                        // stage still fires its started event and keeps its timing.
                        try
                        {
                            valueOutputPort.SetValueFromOwner(this, holdTimeValues[activeStageIndex].valueInput.GetCurrentValue());
                        }
                        catch { }
                    }
                    else if (holdTimeValues[activeStageIndex].valueInputProperty != null)
                    {
                        try
                        {
                            valueOutputPort.SetValueFromOwner(this, holdTimeValues[activeStageIndex].valueInputProperty.Value);
                        }
                        catch { }
                    }


                    holdTimeValues[activeStageIndex].startedPort?.Fire();
                    // A zero or negative hold time leads to an immediate recursive call, which
                    // moves on only if DateTime.Now has already passed endOfDelay; otherwise the
                    // next timer tick moves on.
                    if (holdTimeValues[activeStageIndex].holdTimeInSeconds <= 0)
                    {
                        OnTimerElapsed(HighResolutionCounter.MicrosValue);
                    }
                }
                else
                {
                    isActive = false;
                    if (holdTimeValues.Count > 0)
                    {
                        // Only the last stage's state needs clearing, since UpdateStageOutputs had
                        // already set every other stage's state to false.
                        holdTimeValues[holdTimeValues.Count - 1].stateOut.SetValueFromOwner(this, false);
                    }

                    elapsedPort?.Fire();
                    activeStageIndex = 0;
                    if (loopOnce)
                    {
                        // The repeat is started here, with its exceptions swallowed, and loopOnce
                        // is cleared so it happens once.
                        try
                        {
                            StartDelay();
                        }
                        catch { }
                        loopOnce = false;
                    }
                }
            }
        }

        /// <summary>
        /// With activeStageIndex below Count, exactly one state output is true; after a full run
        /// all of them are false.
        /// </summary>
        private void UpdateStageOutputs()
        {
            // set outputs of stages for active index
            for (int outputIndex = 0; outputIndex < holdTimeValues.Count; outputIndex++)
            {
                holdTimeValues[outputIndex].stateOut.SetValueFromOwner(this, outputIndex == activeStageIndex);
            }
        }

        private void StartDelay()
        {
            // With no stages nothing happens, and isActive stays unchanged.
            activeStageIndex = 0;
            if (holdTimeValues.Count > 0)
            {
                if (holdTimeValues[activeStageIndex].holdTimeInSeconds > 0)
                {
                    endOfDelay = DateTime.Now.AddSeconds(holdTimeValues[activeStageIndex].holdTimeInSeconds);
                    isActive = true;
                }

                // The property source is checked before the port, the reverse of the order used in
                // OnTimerElapsed.
                if (holdTimeValues[activeStageIndex].valueInputProperty != null)
                {
                    valueOutputPort.SetValueFromOwner(this, holdTimeValues[activeStageIndex].valueInputProperty.Value);
                }
                else
                {
                    valueOutputPort.SetValueFromOwner(this, holdTimeValues[activeStageIndex].valueInput.CurrentValue);
                }

                this.UpdateStageOutputs();
                holdTimeValues[activeStageIndex].startedPort?.Fire();
                if (holdTimeValues[activeStageIndex].holdTimeInSeconds <= 0)
                {
                    // The immediate call advances only if isActive was already true; isActive is
                    // set afterwards, so a later tick moves on once endOfDelay has passed.
                    OnTimerElapsed(HighResolutionCounter.MicrosValue);
                    isActive = true;
                }
            }
        }

        private void UpdateTriggerIndices(RuntimeBlockProperty property)
        {
            // For [3, 7], stage 0 reads identifiers ending in 3 and stage 1 those ending in 7. A
            // repeated index makes Dictionary.Add throw after the earlier entries have been added.
            int[] triggerIndices = ((RuntimeBlockProperty<int[]>)property).Value;
            holdTimeValues.Clear();
            holdTimePropertyIndices.Clear();
            for (int propertyIndex = 0; propertyIndex < triggerIndices.Length; propertyIndex++)
            {
                holdTimeValues.Add(CreateHoldTimeValue(triggerIndices[propertyIndex]));
                holdTimePropertyIndices.Add(triggerIndices[propertyIndex], propertyIndex);
            }
        }

        /// <summary>
        /// Each input comes from a property when one exists and otherwise from the port with the
        /// same identifier; the state output and the started event always come from ports.
        /// </summary>
        private HoldTimeValue CreateHoldTimeValue(int index)
        {
            HoldTimeValue holdTimeValue = new HoldTimeValue();

            string identifier = MultiDelayBlock.CreateHoldTimeInputDescriptorIdentifier(index);
            RuntimeBlockProperty<double> holdTimeInPropertyBlock = (RuntimeBlockProperty<double>)GetProperty(identifier);
            if (holdTimeInPropertyBlock != null)
            {
                holdTimeValue.holdTimeInSeconds = holdTimeInPropertyBlock.Value;
            }
            else
            {
                RuntimeDataPort<double> holdTimeInPort = (RuntimeDataPort<double>)GetPort(identifier);
                holdTimeValue.holdTimeInSeconds = holdTimeInPort.CurrentValue;
            }

            identifier = MultiDelayBlock.CreateValueInputDescriptorIdentifier(index);
            RuntimeBlockProperty valueInPropertyBlock = GetProperty(identifier);
            if (valueInPropertyBlock != null)
            {
                holdTimeValue.valueInputProperty = valueInPropertyBlock;
            }
            else
            {
                RuntimeDataPort valueInPort = (RuntimeDataPort)GetPort(identifier);
                holdTimeValue.valueInput = valueInPort;
            }


            identifier = MultiDelayBlock.CreateStatePortDescriptorIdentifier(index);
            holdTimeValue.stateOut = (RuntimeDataPort<bool>)GetPort(identifier);

            identifier = MultiDelayBlock.CreateStartedPortDescriptorIdentifier(index);
            holdTimeValue.startedPort = (RuntimeEventOutPort)GetPort(identifier);
            return holdTimeValue;
        }

        private static int ParseIndex(string holdTimeIdentifier, string prefix)
        {
            // int.Parse throws FormatException on a non-numeric suffix, whereas RunInternal uses
            // TryParse and ignores such identifiers.
            return int.Parse(holdTimeIdentifier.Substring(prefix.Length));
        }

        /// <summary>
        /// Per-stage data; its value comes from valueInput or from valueInputProperty, whichever
        /// the creation callbacks set last.
        /// </summary>
        private class HoldTimeValue
        {
            public double holdTimeInSeconds;
            public RuntimeEventOutPort startedPort;
            public RuntimeDataPort<bool> stateOut;
            public RuntimeDataPort valueInput;
            public RuntimeBlockProperty valueInputProperty;
        }
    }
}
