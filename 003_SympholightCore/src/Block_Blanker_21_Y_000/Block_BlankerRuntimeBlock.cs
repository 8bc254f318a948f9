/*
 * Connects a workflow block to a content element: block inputs set the element's blanking state
 * and blank text, and the element's own changes flow back out to the block's ports. Values arrive
 * on the rPortIn (bool) and rPortBlankText (string) ports or from block properties of the same
 * descriptors, and are passed to Element.Blank and Element.BlankText. Changes to the element's
 * visibility and text are written to the rValue and rBlankText ports through SetValueFromOwner.
 * Finishing a show load and starting the engine both reapply the connected inputs. OnSynchronize
 * moves the element subscription when the element is replaced, and OnDestroy removes every handler
 * the constructor added.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.ContentModel;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.OldRenderEngine.Engine.Core;
using SympholightCore.Workflow.Model;
using Torverex.Content.ActionPad.Controls.Data;
using static Block_Blanker_21_Y_000.Constants;
namespace Block_Blanker_21_Y_000
{
	internal sealed class  Block_BlankerRuntimeBlock: Block_Blanker_21<INB>
	{
		#region Fields
		/// <summary>
		/// Set only while RunInternal applies text from rPortBlankText, so OnElementPropertyChanged
		/// does not copy that same text back into rBlankText.
		/// </summary>
		private bool _isBlankTextUpdatePortValue;

		private readonly ShowFileManager _showFileManager;

		private readonly EngineCore _engineCore;
		#endregion // Fields

		#region Conctructors & Destructors
		public Block_BlankerRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized owner, RuntimeContent runtimeContent,
				 System.Guid blockId, object blockTag, ShowFileManager showFileManager, EngineCore engineCore, string targetId,
							WorkflowScheduleModes scheduleMode, System.Guid scheduleId)
			: base(workflowModel, owner, Constants.BlockDescriptor,
				  runtimeContent, blockId, blockTag, scheduleMode, scheduleId, targetId)
		{
			_showFileManager = showFileManager;
			_engineCore = engineCore;

			// rValue starts as true before any element state is known; OnInitialized,
			// OnSynchronize and element events overwrite it later.
			var valuePort = GetPort<bool, bool>(rValue);
			if (valuePort != null)
			{
				valuePort.SetValueFromOwner(this, true);
			}

			// Both handlers are removed again in OnDestroy, so this block is not kept alive by
			// these long-lived services.
			_showFileManager.FinishLoad += OnParameterChanged;
			_engineCore.Started += OnParameterChanged;

			// Element can be null here; OnSynchronize attaches the handler once an element is
			// assigned.
			if (Element != null)
			{
				Element.PropertyChanged += OnElementPropertyChanged;
			}
		}

		protected override void OnDestroy()
		{
			if (Element != null)
			{
				Element.PropertyChanged -= OnElementPropertyChanged;
			}
			base.OnDestroy();

			_showFileManager.FinishLoad -= OnParameterChanged;
			_engineCore.Started -= OnParameterChanged;
		}
		#endregion // Conctructors & Destructors

		#region Events
		/// <summary>
		/// Only ports with at least one connection are pushed, so the element keeps its state for
		/// unconnected inputs; GetIn and GetBlankText still prefer a property value over the port's
		/// value.
		/// </summary>
		private void OnParameterChanged(object sender, EventArgs eventArgs)
		{
			INB element = Element;
			if (element != null)
			{
				RuntimePort port = GetPort(rPortIn.PortDescriptor);
				if (port != null
					&& port.Connections.Count > 0)
				{
					element.Blank(GetIn());
				}

				port = GetPort(rPortBlankText.PortDescriptor);
				if (port != null
					&& port.Connections.Count > 0)
				{
					element.BlankText(GetBlankText());
				}
			}
		}

		protected override void OnPropertyCreated(RuntimeBlockProperty property)
		{
			base.OnPropertyCreated(property);
			// Mirrors the initial rPortIn property value into rValue; the cast assumes this
			// property is always bool-typed.
			if (property.Descriptor.Identifier == rPortIn.PropertyDescriptor.Identifier)
			{
				var blockProperty = (RuntimeBlockProperty<bool>)property;
				var valuePort = GetPort<bool, bool>(rValue);
				if (valuePort != null)
				{
					valuePort.SetValueFromOwner(this, blockProperty.Value);
				}
			}
		}

		protected override void OnPortCreated(RuntimePort port)
		{
			base.OnPortCreated(port);
			// Seeds each matching port from the new input port's current value; ports that are not
			// data ports are ignored.
			if (port.PortDescriptor == rPortIn.PortDescriptor)
			{
				RuntimeDataPort dataPort = port as RuntimeDataPort;
				if (dataPort == null)
				{
					return;
				}

				var valuePort = GetPort<bool, bool>(rValue);
				if (valuePort != null)
				{
					valuePort.SetValueFromOwner(this, dataPort.CurrentValue);
				}
			}
			else if (port.PortDescriptor == rPortBlankText.PortDescriptor)
			{
				RuntimeDataPort dataPort = port as RuntimeDataPort;
				if (dataPort == null)
				{
					return;
				}

				RuntimeDataPort blankTextPort = GetPort<string, string>(rBlankText);
				blankTextPort?.SetValueFromOwner(this, dataPort.CurrentValue);
			}
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();

			// If there is no element or no visible property, rValue keeps its previous value,
			// which is true from the constructor.
			var propValue = Element?.GetProperty<bool, bool>(ApRect.PropertyVisible);

			if (propValue != null)
			{
				var valuePort = GetPort<bool, bool>(rValue);
				valuePort?.SetValueFromOwner(this, propValue.Value);
			}
		}

		protected override bool RunInternal(object initiator
												, object initiatorDescriptor
												, RuntimePort remoteInitiator
												, out List<RuntimeBlock> waitingForBlocks
												, ref bool blockRequestedReschedule)
		{
			// Returns false only when there is no element or a port read fails; a non-null
			// waitingForBlocks means upstream values are not ready yet, so the element is left
			// unchanged.
			waitingForBlocks = null;
			bool retVal = false;

			INB element = Element;
			if (element != null)
			{
				retVal = true;
				if (initiator != null && initiatorDescriptor != null)
				{
					if (initiatorDescriptor == rPortBlankText.PortDescriptor)
					{
						// The flag brackets both the read and BlankText, covering the text-changed
						// event that BlankText may raise.
						_isBlankTextUpdatePortValue = true;
						var port = (RuntimeDataPort<string>)GetPort(rPortBlankText.PortDescriptor);
						retVal = port.GetValue(port, out var val, out waitingForBlocks);

						if (retVal && waitingForBlocks == null)
						{
							element.BlankText(val);
						}
						_isBlankTextUpdatePortValue = false;
					}
					else if (initiatorDescriptor == rPortIn.PortDescriptor)
					{
						RuntimeDataPort<bool> port = ((RuntimeDataPort<bool>)GetPort(rPortIn.PortDescriptor));
						retVal = port.GetValue(port, out var val, out waitingForBlocks);
						if (retVal && waitingForBlocks == null)
						{
							element.Blank(val);
						}
					}
					else if (initiatorDescriptor == rValue)
					{
						// The element is not changed for these two ports; only during rescheduling
						// are they refreshed from the element's current data.
						if (_isRescheduling)
						{
							var valuePort = GetPort<bool, bool>(rValue);
							valuePort?.SetValueFromOwner(this, ((ApRectData)element.Data).IsVisible);
						}
					}
					else if (initiatorDescriptor == rBlankText)
					{
						if (_isRescheduling)
						{
							var textPort = GetPort<string, string>(rBlankText);
							textPort?.SetValueFromOwner(this, element.Data.Text);
						}
					}
				}
			}

			return retVal;
		}

		protected override void OnSynchronize(INB old, INB current)
		{
			base.OnSynchronize(old, current);	

			if (old != null)
			{
				old.PropertyChanged -= OnElementPropertyChanged;
			}

			if (current != null)
			{
				// Removing before adding keeps a single subscription when the constructor already
				// attached to this same element.
				current.PropertyChanged -= OnElementPropertyChanged;
				current.PropertyChanged += OnElementPropertyChanged;
				RuntimeDataPort<string> blankTextPort = (RuntimeDataPort<string>)GetPort(rPortBlankText.PortDescriptor);
				if (blankTextPort != null)
				{
					bool hasInput = false;
					// Every string-typed connection is applied in turn, so the last one wins; the
					// bool loop below stops at the first.
					for (int i = 0; i < blankTextPort.Connections.Count; ++i)
					{
						var outputPort = blankTextPort.Connections[i].OutPort;
						if (outputPort is RuntimeDataPort<string> out1)
						{
							current.BlankText(out1.CurrentValue);
							hasInput = true;
						}
					}

					// With no string source connected, the port publishes the element's own text
					// instead.
					if (!hasInput)
					{
						RuntimeDataPort txtPort = GetPort<string, string>(rBlankText);
						txtPort?.SetValueFromOwner(this, current.Data.Text);
					}
				}

				// Applied after the port values, so a property overrides them: a connection giving
				// "A" and a property "B" leave the element showing "B".
				var property = (RuntimeBlockProperty<string>)GetProperty(rPortBlankText.PropertyDescriptor);
				if (property != null)
				{
					current.BlankText(property.Value);
				}

				RuntimeDataPort<bool> inPort = (RuntimeDataPort<bool>)GetPort(rPortIn.PortDescriptor);
				if (inPort != null)
				{
					bool hasInput = false;
					for (int i = 0; i < inPort.Connections.Count; ++i)
					{
						var out1 = inPort.Connections[i].OutPort as RuntimeDataPort<bool>;
						if (out1 != null)
						{
							current.Blank(out1.CurrentValue);
							hasInput = true;
							break;
						}
					}

					if (!hasInput)
					{
						var valuePort = GetPort<bool, bool>(rValue);
						valuePort?.SetValueFromOwner(this, ((ApRectData)current.Data).IsVisible);
					}
				}
				// As with the text, the property value is applied last and overrides any connected
				// value.
				var prop = (RuntimeBlockProperty<bool>)GetProperty(rPortIn.PropertyDescriptor);
				if (prop != null)
				{
					current.Blank(prop.Value);
				}
			}
		}

		protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
		{
			base.OnPortConnected(connection);
			INB element = Element;
			if (element != null)
			{
				// A new connection applies the current value at once; GetIn may still return the
				// property value rather than the connected one.
				if (connection.InPort.PortDescriptor == rPortIn.PortDescriptor)
				{
					element.Blank(GetIn());
				}
				else if (connection.InPort.PortDescriptor == rPortBlankText.PortDescriptor)
				{
					element.BlankText(GetBlankText());
				}
			}
		}

		protected override void OnPropertyChanged(RuntimeBlockProperty property)
		{
			base.OnPropertyChanged(property);

			INB element = Element;
			if (element != null)
			{
				// Property edits go straight to the element without waiting for a workflow run.
				if (property.Descriptor.Identifier == rPortIn.PropertyDescriptor.Identifier)
				{
					RuntimeBlockProperty<bool> p = property as RuntimeBlockProperty<bool>;
					if (p != null)
					{
						element.Blank(p.Value);
					}
				}
				else if (property.Descriptor.Identifier == rPortBlankText.PropertyDescriptor.Identifier)
				{
					RuntimeBlockProperty<string> p = property as RuntimeBlockProperty<string>;
					if (p != null)
					{
						element.BlankText(p.Value);
					}
				}

			}
		}

		private void OnElementPropertyChanged(object sender, Torverex.Contracts.Internal.Common.ValueEventArgs<RuntimeProperty> e)
		{
			var el = Element;
			// Events raised for any other owner object are ignored, so only the bound element's
			// changes reach the ports.
			if (el != null
				&& el == e.Value.OwnerObject)
			{
				if (e.Value.Description == ApLabel.PropertyText)
				{
					if (!_isBlankTextUpdatePortValue)
					{
						var textPort = GetPort<string, string>(rBlankText);
						textPort?.SetValueFromOwner(this, e.Value.Value);
					}
				}
				else if (e.Value.Description == ApRect.PropertyVisible)
				{
					var valuePort = GetPort<bool, bool>(rValue);
					valuePort?.SetValueFromOwner(this, e.Value.Value);
				}
			}
		}

		/// <summary>
		/// Prefers the block property, then the port's current value, and returns true when neither
		/// exists.
		/// </summary>
		private bool GetIn()
		{
			bool retVal = true;
			RuntimeBlockProperty<bool> property = GetProperty(rPortIn.PropertyDescriptor) as RuntimeBlockProperty<bool>;
			if (property != null)
			{
				retVal = property.Value;
			}
			else
			{
				var port = (RuntimeDataPort<bool>)GetPort(rPortIn.PortDescriptor);
				if (port != null)
				{
					retVal = port.CurrentValue;
				}
			}

			return retVal;
		}

		/// <summary>
		/// Same lookup order as GetIn; returns an empty string when neither a property nor a port
		/// exists.
		/// </summary>
		private string GetBlankText()
		{
			string retVal = "";
			RuntimeBlockProperty<string> property = GetProperty(rPortBlankText.PropertyDescriptor) as RuntimeBlockProperty<string>;
			if (property != null)
			{
				retVal = property.Value;
			}
			else
			{
				var port = (RuntimeDataPort<string>)GetPort(rPortBlankText.PortDescriptor);
				if (port != null)
				{
					retVal = port.CurrentValue;
				}
			}

			return retVal;
		}
		#endregion // Events
	}
}
