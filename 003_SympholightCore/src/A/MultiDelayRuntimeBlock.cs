/*
 * Runtime block that steps through an ordered chain of delays. Each DelayStep has a hold time, a
 * value source (a block property or a data port), a bool state port and a started event port. A
 * trigger starts the chain according to the retrigger behaviour. Start emits step 0, and
 * OnTimerElapsed advances once DateTime.Now passes _nextStepTime. It writes each step's value to
 * the value output, sets only the current step's state port true, and fires that step's started
 * port. After the last step it fires the elapsed port. The TriggerIndices property decides which
 * input indices become steps and in what order, and later port and property events patch the step
 * matching their numeric identifier suffix.
 */
namespace A {
	using Torverex.Base;
	using Torverex.Base.Utils;
	using SympholightCore.Workflow.Blocks.Misc.Model;
	using SympholightCore.Workflow.Engine;
	using SympholightCore.Workflow.Model.Descriptors;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	
	internal sealed partial class MultiDelayRuntimeBlock : RuntimeBlock {
		private RuntimeEventOutPort _elapsedPort;

		private RuntimeDataPort _valueOutPort;
		
		private readonly RuntimeBlockProperty<RetriggerBehavior> _retriggerBehavior;
		
		/// <summary>
		/// Runtime order of steps. Position i is the step built from the i-th entry of
		/// TriggerIndices.
		/// </summary>
		private readonly List<DelayStep> _steps;
		
		/// <summary>
		/// Deadline compared against DateTime.Now. It is DateTime.MaxValue for a non-finite hold
		/// time, so that step never times out, and DateTime.MinValue to force an immediate advance.
		/// </summary>
		private DateTime _nextStepTime;
		
		/// <summary>
		/// Position in _steps. It briefly equals _steps.Count when the chain ends, and is then
		/// reset to 0.
		/// </summary>
		private int _currentStepIndex;
		
		/// <summary>
		/// Set by the LoopOnce behaviour when a trigger arrives mid-run. The chain then starts once
		/// more after it ends.
		/// </summary>
		private bool _restartAfterRun;
		
		private bool _isRunning;
		
		/// <summary>
		/// Maps an input index (the numeric suffix of a port or property identifier) to the step's
		/// position in _steps. For example, TriggerIndices [3, 0, 5] gives {3:0, 0:1, 5:2}.
		/// </summary>
		private readonly Dictionary<int, int> _stepIndexByInputIndex;

		public MultiDelayRuntimeBlock (RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid blockId, object designTimeBlockIdentifier, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleMode, Guid scheduleInstance, string targetId)
			: base(owner, notifyInitialized, MultiDelayBlock.Type, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance, targetId) {
			_steps = new List<DelayStep>();
			_stepIndexByInputIndex = new Dictionary<int, int>();
			_retriggerBehavior = GetProperty(MultiDelayBlock.RetriggerBehaviorProperty) as RuntimeBlockProperty<RetriggerBehavior>;
			_valueOutPort = GetPort(MultiDelayBlock.ValueOutPort) as RuntimeDataPort;
			_elapsedPort = GetPort(MultiDelayBlock.ElapsedPort) as RuntimeEventOutPort;
			var triggerIndices = GetProperty(MultiDelayBlock.TriggerIndices);
			// Steps can only be built here if the TriggerIndices property already exists.
			// Otherwise OnPropertyCreated builds them later.
			if (triggerIndices != null)
				UpdateSteps(triggerIndices);
		}

		protected override void OnDestroy() {
			base.OnDestroy();
			// Clearing the flag makes any later timer callback return without advancing.
			_isRunning = false;
		}

		protected override bool RunInternal (object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule) {	
			waitingForBlocks = null;
			
			if (initiatorDescriptor == MultiDelayBlock.TriggerPort) {
				switch (_retriggerBehavior.Value) {
				// Restart turns off the running step's state port, then begins again at step 0.
				case RetriggerBehavior.Restart:
					if (_isRunning && _steps.Count > _currentStepIndex)
						_steps[_currentStepIndex].StatePort.SetValueFromOwner(this, false);
					
					Start();
					break;
				case RetriggerBehavior.RestartLastTrigger:
					// While running, RestartLastTrigger does not change steps. It pushes the
					// current step's deadline to now plus its hold time and fires its started port
					// again.
					if (_isRunning && _steps.Count > _currentStepIndex) {
						_nextStepTime = DateTime.Now.AddSeconds(_steps[_currentStepIndex].HoldTime);
						_steps[_currentStepIndex].StartedPort?.Trigger();
					}
					else
						Start();
					break;
				case RetriggerBehavior.LoopOnce:
					// If a trigger arrives while running, LoopOnce runs the chain once more after
					// it ends. Further triggers in the same run add nothing, since this is a flag
					// and not a counter.
					if (!_isRunning) {
						Start();
						_restartAfterRun = false;
					}
					else
						_restartAfterRun = true;
					break;
				case RetriggerBehavior.Ignore:
					// Ignore drops triggers while a run is in progress.
					if (!_isRunning)
						Start();
					break;
				}
			}
			else if (initiatorDescriptor is DataPortDescriptor triggerPort) {
				// Ports with the OPS.K(75712) prefix carry a double hold time. A negative value
				// throws, but NaN and infinity pass and are rejected later by Start or
				// OnTimerElapsed.
				if (triggerPort.Identifier.StartsWith(OPS.K(75712), StringComparison.Ordinal)) {
					double holdTime = ((RuntimeDataPort<double>)initiator).CurrentValue;
					if (holdTime < 0)
						throw new ArgumentOutOfRangeException(triggerPort.DisplayName, holdTime, OPS.K(106569));
					
					var identifierPostFix = triggerPort.Identifier.Substring(OPS.K(75712).Length);
					// A non-numeric suffix or an index not listed in TriggerIndices is ignored
					// silently. The new hold time applies the next time that step starts, not to a
					// running deadline.
					if (int.TryParse(identifierPostFix, out var inputPortIndex) && _stepIndexByInputIndex.TryGetValue(inputPortIndex, out var runtimeIndex))
						if (_steps.Count > runtimeIndex)
							_steps[runtimeIndex].HoldTime = holdTime;
				}
				else if (triggerPort.Identifier.StartsWith(OPS.K(72391), StringComparison.Ordinal))
					if (_isRunning) {
						// Value changes matter only for the step currently running, and are then
						// forwarded to the value output at once.
						var identifierPostFix = triggerPort.Identifier.Substring(OPS.K(72391).Length);
						if (int.TryParse(identifierPostFix, out var inputPortIndex) && _stepIndexByInputIndex.TryGetValue(inputPortIndex, out var runtimeIndex))
							if (runtimeIndex == _currentStepIndex && _steps.Count > _currentStepIndex)
								_valueOutPort.SetValueFromOwner(this, _steps[runtimeIndex].ValuePort.CurrentValue);
					}
			}
			
			blockRequestedReschedule = false;
			return true;
		}

		protected override void OnPropertyCreated (RuntimeBlockProperty property) {
			base.OnPropertyCreated (property);
			if (property.Descriptor == MultiDelayBlock.TriggerIndices) {
				UpdateSteps(property);
				return;
			}

			// Property counterparts of the hold-time and value ports. ParseIndex uses int.Parse
			// here, so a non-numeric suffix throws instead of being skipped.
			if (property.Descriptor.Identifier.StartsWith(OPS.K(75712), StringComparison.Ordinal) && _stepIndexByInputIndex.Count > 0) {
				int inputPortIndex = ParseIndex(property.Descriptor.Identifier, OPS.K(75712));
				if (_stepIndexByInputIndex.TryGetValue(inputPortIndex, out int index)) {
					_steps[index].HoldTime = ((RuntimeBlockProperty<double>)property).Value;
				}
			}
			else if (property.Descriptor.Identifier.StartsWith(OPS.K(72391), StringComparison.Ordinal) && _stepIndexByInputIndex.Count > 0) {
				int inputPortIndex = ParseIndex(property.Descriptor.Identifier, OPS.K(72391));
				if (_stepIndexByInputIndex.TryGetValue(inputPortIndex, out int index)) {
					var item = _steps[index];
					// A value property replaces any value port for this step, so exactly one
					// source is used when the step is emitted.
					item.ValuePort = null;
					item.ValueProperty = property;
				}
			}
		}

		protected override void OnPropertyChanged(RuntimeBlockProperty property) {
			base.OnPropertyChanged(property);
			if (property.Descriptor == MultiDelayBlock.TriggerIndices) {
				this.UpdateSteps(property);
				return;
			}

			if (property.Descriptor.Identifier.StartsWith(OPS.K(75712), StringComparison.Ordinal) && _stepIndexByInputIndex.Count > 0) {
				int inputPortIndex = ParseIndex(property.Descriptor.Identifier, OPS.K(75712));
				// Like OnPropertyCreated, this updates the stored hold time without rescheduling a
				// step that is already running.
				if (inputPortIndex >= 0 && _stepIndexByInputIndex.ContainsKey(inputPortIndex))
					_steps[_stepIndexByInputIndex[inputPortIndex]].HoldTime = ((RuntimeBlockProperty<double>)property).Value;
			}
			else if (property.Descriptor.Identifier.StartsWith(OPS.K(72391), StringComparison.Ordinal) && _stepIndexByInputIndex.Count > 0) {
				int inputPortIndex = ParseIndex(property.Descriptor.Identifier, OPS.K(72391));
				if (inputPortIndex >= 0 && _stepIndexByInputIndex.ContainsKey(inputPortIndex))
					if (_stepIndexByInputIndex[inputPortIndex] == _currentStepIndex && _isRunning)
						_valueOutPort.SetValueFromOwner(this, property.Value);
			}
		}

		protected override void OnPortCreated(RuntimePort port) {
			base.OnPortCreated(port);
			
			// The constructor already looked up these two ports, but they are cached again here in
			// case they are created after construction.
			if (port.PortDescriptor == MultiDelayBlock.ValueOutPort) {
				_valueOutPort = (RuntimeDataPort) port;
				return;
			}
			
			if (port.PortDescriptor == MultiDelayBlock.ElapsedPort) {
				_elapsedPort = (RuntimeEventOutPort) port;
				return;
			}
			
			if (port.PortDescriptor.Identifier.StartsWith(OPS.K(75712), StringComparison.Ordinal)) {
				var typedPort = ((RuntimeDataPort<double>)port);
				int holdTimePortIndex = ParseIndex(typedPort.PortDescriptor.Identifier, OPS.K(75712));
				if (_stepIndexByInputIndex.TryGetValue(holdTimePortIndex, out int holdTimeRuntimeIndex)) {
					if (holdTimeRuntimeIndex >= 0 && holdTimeRuntimeIndex < _steps.Count)
						_steps[holdTimeRuntimeIndex].HoldTime = typedPort.CurrentValue;
				}
				return;
			}
			
			if (port.PortDescriptor.Identifier.StartsWith(OPS.K(72391), StringComparison.Ordinal)) {
				var typedPort = (RuntimeDataPort)port;
				int holdTimePortIndex = ParseIndex(typedPort.PortDescriptor.Identifier, OPS.K(72391));
				// A value port replaces any value property for the step. This is the reverse of
				// OnPropertyCreated, so whichever was created last wins.
				if (_stepIndexByInputIndex.TryGetValue(holdTimePortIndex, out int holdTimeRuntimeIndex) && holdTimeRuntimeIndex >= 0 && holdTimeRuntimeIndex < _steps.Count) {
					var item = _steps[holdTimeRuntimeIndex];
					item.ValuePort = typedPort;
					item.ValueProperty = null;
				}
			}
		}

		protected override void OnTimerElapsed (long eventTimeInMicros) {
			// Nothing happens until the deadline has passed, and nothing at all happens when the
			// block is idle.
			if (_isRunning && DateTime.Now > _nextStepTime) {
				_currentStepIndex++;
				
				if (_currentStepIndex < _steps.Count) {
					var newNetTime = DateTime.MaxValue;
					// A non-finite hold time marks the execution as failed, logs the error, and
					// leaves the deadline at MaxValue, so the chain stops on this step.
					if (!double.IsNaN(_steps[_currentStepIndex].HoldTime) && !double.IsInfinity(_steps[_currentStepIndex].HoldTime)) {
						newNetTime = DateTime.Now.AddSeconds(_steps[_currentStepIndex].HoldTime);
					}
					else {
						ExecutionFailed = true;
						_logbook.Error(OPS.K(106696) + Name + OPS.K(106711) + _steps[_currentStepIndex].ValueProperty?.Identifier + OPS.K(106834));
					}
					_nextStepTime = newNetTime;
					
					// State ports are updated before the value and started events, so listeners
					// already see the new active step.
					UpdateStatePorts();
					if (_steps[_currentStepIndex].ValuePort != null) {
						try {
							// Errors while reading or writing the value are swallowed, and the
							// step still becomes active.
							_valueOutPort.SetValueFromOwner(this, _steps[_currentStepIndex].ValuePort.GetCurrentValue());
						}
						//ignore not ready properties
						catch {
							//ignored
						}
					}
					else if (_steps[_currentStepIndex].ValueProperty != null) {
						try {
							_valueOutPort.SetValueFromOwner(this, _steps[_currentStepIndex].ValueProperty.Value);
						}
						//ignore not ready properties
						catch {//ignored
						}
					}

					_steps[_currentStepIndex].StartedPort?.Trigger();
					
					//Fix for SSOL-573: Zero ms triggers in Multi-Delay can lead to an endless loop
					if (_steps[_currentStepIndex].HoldTime <= 0)
						OnTimerElapsed (HighResolutionCounter.Microseconds);
				}
				else {
					_isRunning = false;
					
					// Only the last step can still be true here, so only its state port is turned
					// off.
					if (_steps.Count > 0)
						_steps[_steps.Count - 1].StatePort.SetValueFromOwner(this, false);
					
					_elapsedPort?.Trigger();
					
					_currentStepIndex = 0;
					if (_restartAfterRun) {
						// Cleared before Start, because a zero-hold chain now runs to its end inside Start.
						_restartAfterRun = false;
						try {
							Start();
						}
						// for the case that the property value is not assigned
						catch {//ignored
						}
					}
				}
			}
		}

		private void UpdateStatePorts () {
			for (int i = 0; i < _steps.Count; i++)
				_steps[i].StatePort.SetValueFromOwner(this, i == _currentStepIndex);
		}

		private void Start () {
			// An empty step list leaves _isRunning unchanged and emits nothing.
			_currentStepIndex = 0;
			
			if (_steps.Count > 0 && _currentStepIndex < _steps.Count) {
				if (!double.IsNaN(_steps[_currentStepIndex].HoldTime) && !double.IsInfinity(_steps[_currentStepIndex].HoldTime)) {
					// A positive hold time arms the timer. Zero or less is handled below by
					// jumping straight on.
					if (_steps[_currentStepIndex].HoldTime > 0) {
						_nextStepTime = DateTime.Now.AddSeconds(_steps[_currentStepIndex].HoldTime);
						_isRunning = true;
					}
					
					if (_steps[_currentStepIndex].ValueProperty != null) {
						_valueOutPort.SetValueFromOwner(this, _steps[_currentStepIndex].ValueProperty.Value);
					}
					else {
						// Used when the step has no value property, which means CreateStep or
						// OnPortCreated gave it a value port.
						_valueOutPort.SetValueFromOwner(this, _steps[_currentStepIndex].ValuePort.CurrentValue);
					}
					
					UpdateStatePorts();
					_steps[_currentStepIndex].StartedPort?.Trigger();
					
					//Fix for SSOL-573: Zero ms triggers in Multi-Delay can lead to an endless loop
					if (_steps[_currentStepIndex].HoldTime <= 0) {
						// MinValue makes the check in OnTimerElapsed pass immediately. A chain of
						// zero-hold steps therefore runs to its end inside this call.
						_nextStepTime = DateTime.MinValue;
						_isRunning = true;
						OnTimerElapsed(HighResolutionCounter.Microseconds);
					}
				}
				else {
					// Unlike OnTimerElapsed, a non-finite hold time on the first step throws
					// instead of logging.
					throw new ArgumentOutOfRangeException(OPS.K(106696) + Name + OPS.K(106711) + _steps[_currentStepIndex].ValueProperty.Identifier + OPS.K(106834));
				}
			}
		}

		private void UpdateSteps (RuntimeBlockProperty property) {
			// Rebuilding clears both collections first. A duplicate entry in the array makes
			// Dictionary.Add throw and leaves the steps only partly built.
			int[] inputPortToRuntimeIndicesArray = ((RuntimeBlockProperty<int[]>)property).Value;
			_steps.Clear();
			_stepIndexByInputIndex.Clear();
			for (var i = 0; i < inputPortToRuntimeIndicesArray.Length; i++) {
				_steps.Add(CreateStep(inputPortToRuntimeIndicesArray[i]));
				_stepIndexByInputIndex.Add(inputPortToRuntimeIndicesArray[i], i);
			}
		}
		
		/// <summary>
		/// Each source prefers a block property with the generated identifier and falls back to the
		/// port with the same identifier.
		/// </summary>
		private DelayStep CreateStep (int index) {
			var rec = new DelayStep();
			var inputPropertyDescriptorIdentifier = MultiDelayBlock.CreateHoldTimeInputDescriptorIdentifier(index);
			
			var holdTimeBlockProperty = (RuntimeBlockProperty<double>) GetProperty(inputPropertyDescriptorIdentifier);
			if (holdTimeBlockProperty != null) {
				// hold time from variable
				rec.HoldTime = holdTimeBlockProperty.Value;
			}
			else {
				//if block property not us to assign hold time, then assume the given input port (identifier)
				var holdTimePort = (RuntimeDataPort<double>) GetPort(inputPropertyDescriptorIdentifier);
				// hold time from port
				rec.HoldTime = holdTimePort.CurrentValue;
			}

			inputPropertyDescriptorIdentifier = MultiDelayBlock.CreateValueInputDescriptorIdentifier(index);

			// value output from variable
			var valueBlockProperty = GetProperty(inputPropertyDescriptorIdentifier);
			if (valueBlockProperty != null)
				rec.ValueProperty = valueBlockProperty;
			else {
				// value output from port
				var valuePort = (RuntimeDataPort) GetPort(inputPropertyDescriptorIdentifier);
				rec.ValuePort = valuePort;
			}

			inputPropertyDescriptorIdentifier = MultiDelayBlock.CreateStatePortDescriptorIdentifier(index);
			// active state output port
			rec.StatePort = (RuntimeDataPort<bool>) GetPort(inputPropertyDescriptorIdentifier);
			
			inputPropertyDescriptorIdentifier = MultiDelayBlock.CreateStartedPortDescriptorIdentifier(index);
			rec.StartedPort = (RuntimeEventOutPort) GetPort(inputPropertyDescriptorIdentifier);
			
			return rec;
		}

		/// <summary>
		/// Takes everything after the prefix as the number. For example, prefix length 8 and
		/// identifier suffix "12" give 12. A non-numeric or too-large suffix throws.
		/// </summary>
		private static int ParseIndex (string identifier, string prefix) {
			string indexText = identifier.Substring(prefix.Length);
			return int.Parse(indexText);
		}
		
		private class DelayStep {
			public double HoldTime;
			// output variable
			public RuntimeBlockProperty ValueProperty;
			
			public RuntimeEventOutPort StartedPort;
			
			public RuntimeDataPort<bool> StatePort;
			
			public RuntimeDataPort ValuePort;
		}
	}
}
