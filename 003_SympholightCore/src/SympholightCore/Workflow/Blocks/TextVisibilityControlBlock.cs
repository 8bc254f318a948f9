/*
 * Binds a scriptable ActionPad text object to a workflow block. Text, prefix, suffix, visible and
 * enabled inputs are pushed into the text object, and visible and enabled outputs echo values back
 * into the workflow. Inputs arrive either as block properties or as connected data ports; the
 * value helpers prefer the property and fall back to the port. OnExecute handles a swapped text
 * object by moving event subscriptions from the old object to the new one and replaying every
 * connected input. Changes to the visible property on the owner object flow back out through
 * OwnerContentObject_PropertyChanged to the visible output.
 */
using Torverex.Contracts.Internal.Common;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.MelleVio.Contract.Internal;
using Torverex.MelleVio.Model;
using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.Texts;

namespace SympholightCore.Workflow.Blocks
{
	/// <summary>
	/// ActionPad text control block
	/// </summary>
	internal sealed partial class TextVisibilityControlBlock : ScriptableBlock<ScriptableApText>
	{
		private bool _updating;

		#region Construction

		public TextVisibilityControlBlock(RuntimeWorkflowModel model, INotifyInitialized parentNotifyInitialized, RuntimeContent runtimeContent, Guid id, object parentId, WorkflowScheduleModes workflowScheduleMode, Guid blockKind, string name)
			: base(model, parentNotifyInitialized, TextVisibilityControlBlockDescriptors.BlockKind, runtimeContent, id, parentId, workflowScheduleMode, blockKind, name)
		{
			// OwnerContentObject may be null here, in which case subscriptions start only when
			// OnExecute receives a non-null text object.
			ScriptableApText block = OwnerContentObject;

			if (block != null)
			{
				_subscribe(block);
			}
		}

		#endregion Construction


		#region Destruction

		protected override void OnDestroy()
		{
			// Handlers are detached before the base teardown runs, while the owner object is read
			// here.
			ScriptableApText block = OwnerContentObject;
			if (block != null)
			{
				_unsubscribe(block);
			}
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

			// Each created input property's value is copied to its matching output: visible to
			// PortVisible, enabled to PortEnabled. The direct casts throw if such a property is
			// not bool.
			if (property.Descriptor.Identifier == TextVisibilityControlBlockDescriptors.InputVisible.PropertyDescriptor.Identifier)
			{
				RuntimeBlockProperty<bool> visibleProp = (RuntimeBlockProperty<bool>)property;

				RuntimeDataPort outPort = GetPort<bool, bool>(TextVisibilityControlBlockDescriptors.PortVisible);

				outPort?.SetValueFromOwner(this, visibleProp.Value);
			}
			else if (property.Descriptor.Identifier == TextVisibilityControlBlockDescriptors.InputEnabled.PropertyDescriptor.Identifier)
			{
				RuntimeBlockProperty<bool> enabledProp = (RuntimeBlockProperty<bool>)property;

				RuntimeDataPort outPort = GetPort<bool, bool>(TextVisibilityControlBlockDescriptors.PortEnabled);

				outPort?.SetValueFromOwner(this, enabledProp.Value);
			}
		}

		/// <summary>
		/// Event handler for the <see cref="RuntimeBlock.PortCreated"/> event.
		/// </summary>
		/// <param name="port">Runtime port itself.</param>
		protected override void OnPortCreated(RuntimePort port)
		{
			base.OnPortCreated(port);

			// A newly created visible or enabled input port seeds its output with the port's
			// current value. Text, prefix and suffix ports are not mirrored here.
			if (port.PortDescriptor == TextVisibilityControlBlockDescriptors.InputVisible.PortDescriptor)
			{
				// fet boolean visible property
				RuntimeDataPort visibleProp = port as RuntimeDataPort;
				if (visibleProp != null)
				{
					RuntimeDataPort outPort = GetPort<bool, bool>(TextVisibilityControlBlockDescriptors.PortVisible);

					outPort?.SetValueFromOwner(this, visibleProp.CurrentValue);
				}
			}
			else if (port.PortDescriptor == TextVisibilityControlBlockDescriptors.InputEnabled.PortDescriptor)
			{
				RuntimeDataPort enabledProp = port as RuntimeDataPort;
				if (enabledProp != null)
				{
					RuntimeDataPort outPort = GetPort<bool, bool>(TextVisibilityControlBlockDescriptors.PortEnabled);

					outPort?.SetValueFromOwner(this, enabledProp.CurrentValue);
				}
			}
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();

			RuntimeDataPort outPort = GetPort<bool, bool>(TextVisibilityControlBlockDescriptors.PortVisible);
			// The visible output takes the text object's Visible property when one exists;
			// otherwise it re-sends the value it already holds.
			RuntimeProperty visibleProp = OwnerContentObject?.GetProperty<bool, bool>(ApRect.PropertyVisible);
			if (outPort != null)
			{
				outPort.SetValueFromOwner(this, visibleProp != null ? visibleProp.Value : outPort.CurrentValue);
			}

			outPort = GetPort<bool, bool>(TextVisibilityControlBlockDescriptors.PortEnabled);
			if (outPort != null)
			{
				// The enabled output re-sends its own current value, since no content property is
				// read for it.
				outPort.SetValueFromOwner(this, outPort.CurrentValue);
			}
		}

		protected override void OnExecute(ScriptableApText replacedBlock, ScriptableApText block)
		{
			// The old object is released before the base runs, and the new object is subscribed
			// after it, ahead of the input replay below.
			if (replacedBlock != null)
			{
				_unsubscribe(replacedBlock);
			}

			base.OnExecute(replacedBlock, block);

			if (block != null)
			{
				_subscribe(block);

				RuntimeDataPort<string> textPort = GetPort(TextVisibilityControlBlockDescriptors.InputText.PortDescriptor) as RuntimeDataPort<string>;
				if (textPort != null)
				{
					// Every connected string source is applied in order, so with several
					// connections the last one's value remains. The prefix, suffix, visible and
					// enabled loops below behave the same way.
					for (int i = 0; i < textPort.Connections.Count; i++)
					{
						WorkflowConnection<RuntimePort> connection = textPort.Connections[i];

						RuntimeDataPort<string> variablePort = connection.OutPort as RuntimeDataPort<string>;
						if (variablePort != null)
						{
							block.TextSet(variablePort.CurrentValue);
						}
					}
				}

				RuntimeDataPort<string> prefixPort = GetPort(TextVisibilityControlBlockDescriptors.InputPrefix.PortDescriptor) as RuntimeDataPort<string>;
				if (prefixPort != null)
				{
					for (int i = 0; i < prefixPort.Connections.Count; i++)
					{
						WorkflowConnection<RuntimePort> connection = prefixPort.Connections[i];

						RuntimeDataPort<string> variablePort = connection.OutPort as RuntimeDataPort<string>;
						if (variablePort != null)
						{
							block.PrefixSet(variablePort.CurrentValue);
						}
					}
				}

				RuntimeDataPort<string> suffixPort = GetPort(TextVisibilityControlBlockDescriptors.InputSuffix.PortDescriptor) as RuntimeDataPort<string>;
				if (suffixPort != null)
				{
					for (int i = 0; i < suffixPort.Connections.Count; i++)
					{
						WorkflowConnection<RuntimePort> connection = suffixPort.Connections[i];

						RuntimeDataPort<string> variablePort = connection.OutPort as RuntimeDataPort<string>;
						if (variablePort != null)
						{
							block.SuffixSet(variablePort.CurrentValue);
						}
					}
				}

				// This is a direct cast, so a visible port of another type throws
				// InvalidCastException. The string ports above use as and are skipped when the
				// type differs.
				RuntimeDataPort<bool> visiblePort = (RuntimeDataPort<bool>)GetPort(TextVisibilityControlBlockDescriptors.InputVisible.PortDescriptor);
				if (visiblePort != null)
				{
					for (int i = 0; i < visiblePort.Connections.Count; i++)
					{
						WorkflowConnection<RuntimePort> connection = visiblePort.Connections[i];

						RuntimeDataPort<bool> variablePort = connection.OutPort as RuntimeDataPort<bool>;
						if (variablePort != null)
						{
							block.VisibleSet(variablePort.CurrentValue);
						}
					}
				}

				RuntimeDataPort<bool> enabledPort = (RuntimeDataPort<bool>)GetPort(TextVisibilityControlBlockDescriptors.InputEnabled.PortDescriptor);
				if (enabledPort != null)
				{
					for (int i = 0; i < enabledPort.Connections.Count; i++)
					{
						WorkflowConnection<RuntimePort> connection = enabledPort.Connections[i];

						RuntimeDataPort<bool> variablePort = connection.OutPort as RuntimeDataPort<bool>;
						if (variablePort != null)
						{
							block.EnabledSet(variablePort.CurrentValue);
						}
					}
				}
			}
		}

		protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
		{
			base.OnPortConnected(connection);

			ScriptableApText owner = OwnerContentObject;
			if (owner != null)
			{
				// Connecting an input re-reads it through its helper, so an existing block
				// property takes priority over the newly connected port.
				if (connection.InPort.PortDescriptor == TextVisibilityControlBlockDescriptors.InputText.PortDescriptor)
				{
					owner.TextSet(_getTextValue(TextVisibilityControlBlockDescriptors.InputText));
				}
				else if (connection.InPort.PortDescriptor == TextVisibilityControlBlockDescriptors.InputPrefix.PortDescriptor)
				{
					owner.PrefixSet(_getTextValue(TextVisibilityControlBlockDescriptors.InputPrefix));
				}
				else if (connection.InPort.PortDescriptor == TextVisibilityControlBlockDescriptors.InputSuffix.PortDescriptor)
				{
					owner.SuffixSet(_getTextValue(TextVisibilityControlBlockDescriptors.InputSuffix));
				}
				else if (connection.InPort.PortDescriptor == TextVisibilityControlBlockDescriptors.InputVisible.PortDescriptor)
				{
					owner.VisibleSet(_getVisibleValue());
				}
				else if (connection.InPort.PortDescriptor == TextVisibilityControlBlockDescriptors.InputEnabled.PortDescriptor)
				{
					owner.EnabledSet(_getEnabledValue());
				}
			}
		}

		protected override void OnPropertyChanged(RuntimeBlockProperty property)
		{
			base.OnPropertyChanged(property);

			ScriptableApText owner = OwnerContentObject;
			if (owner != null)
			{
				// Each input property change goes to the text object's matching setter. A property
				// with the right identifier but another value type is ignored by the as-cast.
				if (property.Descriptor.Identifier == TextVisibilityControlBlockDescriptors.InputVisible.PropertyDescriptor.Identifier)
				{
					RuntimeBlockProperty<bool> visibleProp = property as RuntimeBlockProperty<bool>;
					if (visibleProp != null)
					{
						owner.VisibleSet(visibleProp.Value);
					}
				}
				else if (property.Descriptor.Identifier == TextVisibilityControlBlockDescriptors.InputEnabled.PropertyDescriptor.Identifier)
				{
					RuntimeBlockProperty<bool> enabledProp = property as RuntimeBlockProperty<bool>;
					if (enabledProp != null)
					{
						owner.EnabledSet(enabledProp.Value);
					}
				}
				else if (property.Descriptor.Identifier == TextVisibilityControlBlockDescriptors.InputText.PropertyDescriptor.Identifier)
				{
					RuntimeBlockProperty<string> textProp = property as RuntimeBlockProperty<string>;
					if (textProp != null)
					{
						owner.TextSet(textProp.Value);
					}
				}
				else if (property.Descriptor.Identifier == TextVisibilityControlBlockDescriptors.InputPrefix.PropertyDescriptor.Identifier)
				{
					RuntimeBlockProperty<string> prefixProp = property as RuntimeBlockProperty<string>;
					if (prefixProp != null)
					{
						owner.PrefixSet(prefixProp.Value);
					}
				}
				else if (property.Descriptor.Identifier == TextVisibilityControlBlockDescriptors.InputSuffix.PropertyDescriptor.Identifier)
				{
					RuntimeBlockProperty<string> suffixProp = property as RuntimeBlockProperty<string>;
					if (suffixProp != null)
					{
						owner.SuffixSet(suffixProp.Value);
					}
				}
			}
		}

		protected override void OnPortDisconnected(RuntimePort ownPort, RuntimePort targetPort)
		{
			base.OnPortDisconnected(ownPort, targetPort);

			ScriptableApText owner = OwnerContentObject;
			if (owner != null)
			{
				// On disconnect, only text, prefix and suffix are reset on the text object;
				// visible and enabled keep the last value they were given.
				if (ownPort.PortDescriptor == TextVisibilityControlBlockDescriptors.InputText.PortDescriptor)
				{
					owner.TextReset();
				}
				else if (ownPort.PortDescriptor == TextVisibilityControlBlockDescriptors.InputPrefix.PortDescriptor)
				{
					owner.PrefixReset();
				}
				else if (ownPort.PortDescriptor == TextVisibilityControlBlockDescriptors.InputSuffix.PortDescriptor)
				{
					owner.SuffixReset();
				}
			}
		}

		#endregion overrides / additiones

		#region private

		/// <summary>
		/// Pairs with _unsubscribe, which detaches the same three handlers. Calling _subscribe
		/// twice without unsubscribing in between attaches each handler twice.
		/// </summary>
		private void _subscribe(ScriptableApText block)
		{
			block.ValueChanged += Block_ValueChanged;
			block.StateChanged += Block_StateChanged;
			OwnerContentObject.PropertyChanged += OwnerContentObject_PropertyChanged;
		}

		private void _unsubscribe(ScriptableApText block)
		{
			block.ValueChanged -= Block_ValueChanged;
			block.StateChanged -= Block_StateChanged;
			if (OwnerContentObject != null)
			{
				OwnerContentObject.PropertyChanged -= OwnerContentObject_PropertyChanged;
			}
		}

		private void OwnerContentObject_PropertyChanged(object sender, ValueEventArgs<RuntimeProperty> e)
		{
			ScriptableApText owner = OwnerContentObject;
			if (owner != null)
			{
				// Ignores events whose property belongs to another object and forwards only
				// changes to the visible property. This keeps PortVisible in step with the text
				// object.
				if (owner == e.Value.OwnerObject)
				{
					if (e.Value.Description == ApRect.PropertyVisible)
					{
						RuntimeDataPort outPort = GetPort<bool, bool>(TextVisibilityControlBlockDescriptors.PortVisible);
						if (outPort != null)
						{
							RuntimeProperty visibleProp = e.Value;

							outPort.SetValueFromOwner(this, visibleProp.Value);
						}
					}
				}
			}
		}

		private string _getTextValue(InterchangeableInputDescriptor input)
		{
			// Checks the property first, then the port; when neither exists the result is empty
			// text.
			string result = "";

			RuntimeBlockProperty<string> textProp = _findProperty(input.PropertyDescriptor) as RuntimeBlockProperty<string>;
			if (textProp != null)
			{
				result = textProp.Value;
			}
			else
			{
				RuntimeDataPort<string> textPort = GetPort(input.PortDescriptor) as RuntimeDataPort<string>;
				if (textPort != null)
				{
					result = textPort.CurrentValue;
				}
			}

			return result;
		}

		private bool _getVisibleValue()
		{
			// Visible is the default when neither the property nor the port is present.
			bool result = true;

			RuntimeBlockProperty<bool> visibleProp = _findProperty(TextVisibilityControlBlockDescriptors.InputVisible.PropertyDescriptor) as RuntimeBlockProperty<bool>;
			if (visibleProp != null)
			{
				result = visibleProp.Value;
			}
			else
			{
				// This is a direct cast, whereas _getEnabledValue uses as, so only this lookup
				// throws on a port of another type.
				RuntimeDataPort<bool> visiblePort = (RuntimeDataPort<bool>)GetPort(TextVisibilityControlBlockDescriptors.InputVisible.PortDescriptor);
				if (visiblePort != null)
				{
					result = visiblePort.CurrentValue;
				}
			}

			return result;
		}

		private bool _getEnabledValue()
		{
			// Enabled is the default when neither the property nor the port is present.
			bool result = true;

			RuntimeBlockProperty<bool> enabledProp = _findProperty(TextVisibilityControlBlockDescriptors.InputEnabled.PropertyDescriptor) as RuntimeBlockProperty<bool>;
			if (enabledProp != null)
			{
				result = enabledProp.Value;
			}
			else
			{
				RuntimeDataPort<bool> enabledPort = GetPort(TextVisibilityControlBlockDescriptors.InputEnabled.PortDescriptor) as RuntimeDataPort<bool>;
				if (enabledPort != null)
				{
					result = enabledPort.CurrentValue;
				}
			}

			return result;
		}

		#endregion private
	}
}
