/*
 * Binds an ActionPad slider content object to a workflow block. An enable input drives the
 * slider's visibility and a fader input drives its external value, while enable and fader outputs
 * mirror those values back into the workflow. Values reach the slider through the lifecycle
 * overrides here: property and port creation, port connection, property change and content
 * replacement. OnContentUpdated does the fullest resync when the slider object is swapped. The
 * fader output is written as a double or a 64-bit integer, depending on the output port's data
 * type. _modelUpdateEnded decides whether an unconnected fader is reset to zero or keeps its
 * current value during a content update.
 */
using Torverex.Contracts.Internal.Common;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;
using System;
using System.Globalization;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.ActionPad;

namespace SympholightCore.Workflow.Blocks
{
	/// <summary>
	/// ActionPad visibility and fader value control block
	/// </summary>
	internal sealed partial class RectVisibilityControlBlock : ContentRuntimeBlock<ApSliderImpl>
	{
		/// <summary>
		/// Set by OnModelUpdateEnded and never cleared in this class. OnContentUpdated reads it to
		/// choose between resetting the fader to 0 and reporting the slider's existing value.
		/// </summary>
		private bool _modelUpdateEnded;
		private bool _isUpdating;

		#region Construction

		/// <summary>
		/// Subscribes to the owner's PropertyChanged here, so OnDestroy must unsubscribe on the
		/// same Content to release the handler.
		/// </summary>
		public RectVisibilityControlBlock(RuntimeWorkflowModel model, INotifyInitialized parentNotifyInitialized, RuntimeContent runtimeContent, Guid id, object parentId, WorkflowScheduleModes workflowScheduleMode, Guid blockKind, string name)
			: base(model, parentNotifyInitialized, A.ActionPadSliderBlockDescriptors.Definition, runtimeContent, id, parentId, workflowScheduleMode, blockKind, name)
		{
			_isUpdating = false;

			// Content may be null at construction. In that case no handler is attached here, and
			// OnContentUpdated attaches it when it receives a non-null slider.
			ApSliderImpl block = Content;

			if (block != null)
			{
				block.PropertyChanged += OwnerContentObject_PropertyChanged;
			}
		}

		#endregion Construction


		#region Destruction

		protected override void OnDestroy()
		{
			if (Content != null)
			{
				Content.PropertyChanged -= OwnerContentObject_PropertyChanged;
			}
			// Unsubscribes before base.OnDestroy so the handler is removed while
			// Content can still be read.
			base.OnDestroy();
		}

		#endregion Destruction


		#region overrides / additiones

		/// <summary>
		/// Event handler for the <see cref="SympholightCore.Workflow.Engine.RuntimeBlockProperty.Created" /> event.
		/// </summary>
		/// <param name="property">Runtime block property itself.</param>
		protected override void OnPropertyCreated(RuntimeBlockProperty property)
		{
			base.OnPropertyCreated(property);
		
			// As the enable input property is created, its value is copied straight to the enable
			// output, so the output starts equal to the input property.
			if (property.Descriptor.Identifier == A.ActionPadSliderBlockDescriptors.EnableInput.PropertyDescriptor.Identifier)
			{
				// This is a direct cast, so a property with this identifier that is not a bool
				// property throws InvalidCastException instead of being skipped.
				RuntimeBlockProperty<bool> visibleProp = (RuntimeBlockProperty<bool>)property;

				RuntimeDataPort outPort = GetPort<bool, bool>(A.ActionPadSliderBlockDescriptors.EnableOutput);

				// The null-conditional call turns a missing enable output port into a no-op.
				outPort?.SetValueFromOwner(this, visibleProp.Value);
			}
		}

		/// <summary>
		/// Event handler for the <see cref="RuntimeBlock.PortCreated"/> event.
		/// </summary>
		/// <param name="port">Runtime port itself.</param>
		protected override void OnPortCreated(RuntimePort port)
		{
			base.OnPortCreated(port);

			// Mirrors a newly created input port onto its output. The enable port's current value
			// goes to the enable output, and the fader value is converted and sent to the fader
			// output.
			if (port.PortDescriptor == A.ActionPadSliderBlockDescriptors.EnableInput.PortDescriptor)
			{
				// fet boolean visible property
				RuntimeDataPort visibleProp = port as RuntimeDataPort;
				if (visibleProp != null)
				{
					RuntimeDataPort outPort = GetPort<bool, bool>(A.ActionPadSliderBlockDescriptors.EnableOutput);

					outPort?.SetValueFromOwner(this, visibleProp.CurrentValue);
				}
			}
			else if (port.PortDescriptor == A.ActionPadSliderBlockDescriptors.FaderInput)
			{
				RuntimeDataPort faderProp = port as RuntimeDataPort;
				if (faderProp != null)
				{
					RuntimeDataPort outPort = GetPort(A.ActionPadSliderBlockDescriptors.FaderOutput) as RuntimeDataPort;
					if (outPort != null)
					{
						double value = Convert.ToDouble(faderProp.CurrentValue, CultureInfo.InvariantCulture);
						// The output's data type picks the representation, and an output of any
						// other data type receives nothing.
						if (outPort.DataType == DoubleDataType.Instance)
						{
							outPort.SetValueFromOwner(this, value);
						}
						else if (outPort.DataType == Int64DataType.Instance)
						{
							// Convert.ToInt64 rounds half to even, so 2.5 becomes 2 and 3.5
							// becomes 4. A value outside the long range throws OverflowException.
							long longValue = Convert.ToInt64(value);
							outPort.SetValueFromOwner(this, longValue);
						}
					}
				}
			}
		}

		protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
		{
			base.OnPortConnected(connection);

			ApSliderImpl owner = Content;
			if (owner != null)
			{
				// Connecting the enable input re-evaluates visibility through _calcVisible, where
				// the block property outranks the port value.
				if (connection.InPort.PortDescriptor == A.ActionPadSliderBlockDescriptors.EnableInput.PortDescriptor)
				{
					owner.SetIsVisible(_calcVisible());
				}
				else if (connection.InPort.PortDescriptor == A.ActionPadSliderBlockDescriptors.FaderInput)
				{
					// Reads this block's fader input port rather than the connection's source, so
					// the slider gets whatever value that port currently holds.
					RuntimeDataPort faderPort = GetPort(A.ActionPadSliderBlockDescriptors.FaderInput) as RuntimeDataPort;
					if (faderPort != null)
					{
						double value = Convert.ToDouble(faderPort.CurrentValue, CultureInfo.InvariantCulture);
						owner.SetExternalValue(value);
					}
				}
			}
		}

		protected override void OnPropertyChanged(RuntimeBlockProperty property)
		{
			base.OnPropertyChanged(property);

			ApSliderImpl owner = Content;
			if (owner != null)
			{
				// Only the enable input property is forwarded to the slider here; other property
				// changes just pass through to the base.
				if (property.Descriptor.Identifier == A.ActionPadSliderBlockDescriptors.EnableInput.PropertyDescriptor.Identifier)
				{
					RuntimeBlockProperty<bool> visibleProp = property as RuntimeBlockProperty<bool>;
					if (visibleProp != null)
					{
						owner.SetIsVisible(visibleProp.Value);
					}
				}
			}
		}

		protected override void OnContentUpdated(ApSliderImpl replacedBlock, ApSliderImpl block)
		{
			base.OnContentUpdated(replacedBlock, block);

			// The handler follows the slider: it leaves the old one and is on the new one once.
			if (replacedBlock != null)
			{
				replacedBlock.PropertyChanged -= OwnerContentObject_PropertyChanged;
			}

			if (block != null)
			{
				// Removing before adding leaves exactly one subscription, even if the constructor
				// already subscribed this same slider.
				block.PropertyChanged -= OwnerContentObject_PropertyChanged;
				block.PropertyChanged += OwnerContentObject_PropertyChanged;

				RuntimeDataPort<bool> visiblePort = (RuntimeDataPort<bool>)GetPort(A.ActionPadSliderBlockDescriptors.EnableInput.PortDescriptor);
				if (visiblePort != null)
				{
					bool cWatch = true;
					// There is no break, so every bool source is applied in turn; with two
					// connections, the slider keeps the later one's value. cWatch stays true only
					// when no connection's source is a bool data port.
					for (int i = 0; i < visiblePort.Connections.Count; i++)
					{
						WorkflowConnection<RuntimePort> connection = visiblePort.Connections[i];

						RuntimeDataPort<bool> variablePort = connection.OutPort as RuntimeDataPort<bool>;
						if (variablePort != null)
						{
							block.SetIsVisible(variablePort.CurrentValue);
							cWatch = false;
						}
					}

					if (cWatch)
					{
						// With no bool source, the enable output reports the slider's own
						// IsVisible taken from its data.
						RuntimeDataPort outPort = GetPort<bool, bool>(A.ActionPadSliderBlockDescriptors.EnableOutput);

						outPort?.SetValueFromOwner(this, ((ApRectData)block.Data).IsVisible);
					}
				}

				// Runs after the port sources, so when the enable property exists its value
				// overrides any visibility the connections just set.
				RuntimeBlockProperty<bool> visibleProp = (RuntimeBlockProperty<bool>)GetProperty(A.ActionPadSliderBlockDescriptors.EnableInput.PropertyDescriptor);
				if (visibleProp != null)
				{
					block.SetIsVisible(visibleProp.Value);
				}

				RuntimeDataPort faderPort = (RuntimeDataPort)GetPort(A.ActionPadSliderBlockDescriptors.FaderInput);
				if (faderPort != null)
				{
					bool noSource = true;
					// Unlike the enable loop, this loop stops at the first data-port source. That
					// source's data type selects the typed read, and a source of another data type
					// still ends the search without setting a value.
					for (int i = 0; i < faderPort.Connections.Count; i++)
					{
						WorkflowConnection<RuntimePort> connection = faderPort.Connections[i];

						RuntimeDataPort sourcePort = connection.OutPort as RuntimeDataPort;
						if (sourcePort != null)
						{
							if (sourcePort.DataType == DoubleDataType.Instance)
							{
								RuntimeDataPort<double> doublePort = (RuntimeDataPort<double>)sourcePort;
								block.SetPropertyValue<double, double>(ApSlider.PropertyFaderValue, doublePort.CurrentValue);
							}
							else if (sourcePort.DataType == Int64DataType.Instance)
							{
								RuntimeDataPort<long> longPort = (RuntimeDataPort<long>)sourcePort;
								block.SetPropertyValue<double, double>(ApSlider.PropertyFaderValue, (double)longPort.CurrentValue);
							}
							noSource = false;
							break;
						}
					}

					if (noSource)
					{
						RuntimeDataPort outPort = GetPort(A.ActionPadSliderBlockDescriptors.FaderOutput) as RuntimeDataPort;
						if (outPort != null)
						{
							// Worked case: once model update has ended, value stays 0 and the
							// slider is reset to 0. Before that, a slider at 42.5 keeps 42.5, and
							// the output gets 42.5, or 42 for a long output.
							double value = 0d;
							if (_modelUpdateEnded)
							{
								block.SetPropertyValue<double, double>(ApSlider.PropertyFaderValue, 0d);
							}
							else
							{
								value = block.GetPropertyValue<double, double>(ApSlider.PropertyFaderValue);
							}

							if (outPort.DataType == DoubleDataType.Instance)
							{
								outPort.SetValueFromOwner(this, value);
							}
							else if (outPort.DataType == Int64DataType.Instance)
							{
								long longValue = Convert.ToInt64(value);
								outPort.SetValueFromOwner(this, longValue);
							}
						}
					}
				}

				// A boxed value must be unboxed to its exact type. The input port's data type
				// therefore picks (double) or (double)(long), because unboxing a boxed long
				// straight to double throws.
				RuntimeBlockProperty faderProp = GetProperty(A.ActionPadSliderBlockDescriptors.FaderInput.Identifier);
				if (faderProp != null && faderPort != null)
				{
					if (faderPort.DataType == DoubleDataType.Instance)
					{
						block.SetExternalValue((double)faderProp.Value);
					}
					else if (faderPort.DataType == Int64DataType.Instance)
					{
						block.SetExternalValue((double)(long)faderProp.Value);
					}
				}
			}
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();

			// On initialization both outputs are reset: enable to false, and fader to zero in the
			// type matching the port.
			RuntimeDataPort visiblePort = GetPort<bool, bool>(A.ActionPadSliderBlockDescriptors.EnableOutput);

			visiblePort?.SetValueFromOwner(this, false);

			RuntimeDataPort faderPort = (RuntimeDataPort)GetPort(A.ActionPadSliderBlockDescriptors.FaderOutput.Identifier);
			if (faderPort != null)
			{
				if (faderPort.DataType == DoubleDataType.Instance)
				{
					RuntimeDataPort<double> doublePort = faderPort as RuntimeDataPort<double>;
					doublePort?.SetValueFromOwner(this, 0d);
				}
				else if (faderPort.DataType == Int64DataType.Instance)
				{
					RuntimeDataPort<long> longPort = faderPort as RuntimeDataPort<long>;
					longPort?.SetValueFromOwner(this, 0L);
				}
			}
		}

		protected override void OnModelUpdateEnded()
		{
			base.OnModelUpdateEnded();

			_modelUpdateEnded = true;
		}

		/// <summary>
		/// Publishes the slider's current fader value to the fader output using the same
		/// double-or-long rule as OnPortCreated. Nothing happens without an output port, a slider,
		/// or its fader property.
		/// </summary>
		internal override void UpdateOutputPorts()
		{
			RuntimeDataPort outPort = GetPort(A.ActionPadSliderBlockDescriptors.FaderOutput) as RuntimeDataPort;
			RuntimeProperty faderProp = Content?.GetProperty(ApSlider.PropertyFaderValue);
			if (outPort != null && faderProp != null)
			{
				double value = Convert.ToDouble(faderProp.Value, CultureInfo.InvariantCulture);
				if (outPort.DataType == DoubleDataType.Instance)
				{
					outPort.SetValueFromOwner(this, value);
				}
				else if (outPort.DataType == Int64DataType.Instance)
				{
					long longValue = Convert.ToInt64(value);
					outPort.SetValueFromOwner(this, longValue);
				}
			}
		}

		#endregion overrides / additiones

		#region private

		private bool _calcVisible()
		{
			// Visible is the result when neither the enable property nor the enable port exists.
			bool result = true;

			// The enable property wins over the port when present. The port lookup's direct cast
			// throws only if the port exists with another type.
			RuntimeBlockProperty<bool> visibleProp = GetProperty(A.ActionPadSliderBlockDescriptors.EnableInput.PropertyDescriptor) as RuntimeBlockProperty<bool>;
			if (visibleProp != null)
			{
				result = visibleProp.Value;
			}
			else
			{
				RuntimeDataPort<bool> visiblePort = (RuntimeDataPort<bool>)GetPort(A.ActionPadSliderBlockDescriptors.EnableInput.PortDescriptor);
				if (visiblePort != null)
				{
					result = visiblePort.CurrentValue;
				}
			}

			return result;
		}

		#endregion private
	}
}
