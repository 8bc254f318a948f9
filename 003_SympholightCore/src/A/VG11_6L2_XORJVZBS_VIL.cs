/*
 * Keeps a workflow block's ports and properties in step with the AP object it drives, in both
 * directions. Block properties and incoming ports push visibility (K) and URL (bdb) values into AP
 * through XP. AP property-change events and rescheduled runs copy AP's current state back out
 * through the bdd and bdc ports. The factory builds a block only when the design-time model holds
 * a matching block id.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Workflow;
using Torverex.Content.ActionPad.ControlsShared.Workflow;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Contracts.Event;
using Torverex.Devices.Contracts.Internal.TP;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace A
{
	#region Block

	/// <summary>
	/// Subscribes to AP.PropertyChanged in its constructor and unsubscribes in OnDestroy, so the
	/// handler must not outlive the block.
	/// </summary>
	internal sealed class IFrameBlock : QNA<ARW>
	{
		public IFrameBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized workflowModelContext, RuntimeContent content, Guid targetId, object properties, string blockId, WorkflowScheduleModes scheduleType, Guid blockId_) : base(workflowModel, workflowModelContext, SEA.P, content, targetId, properties, scheduleType, blockId_, blockId)
		{
			// The bdd port starts out true before any property, port or AP state has been read.
			// Later hooks overwrite it once real values exist.
			var pPortVisible = GetPort<bool, bool>(SEA.bdd);
			if (pPortVisible != null)
			{
				pPortVisible.SetValueFromOwner(this, true);
			}

			//subscribe to property events in order to update the content
			this.AP.PropertyChanged += OnContentPropertyChanged;
		}

		protected override void OnDestroy()
		{
			// Guards against a null AP so teardown still reaches base.OnDestroy.
			if (this.AP != null)
			{
				this.AP.PropertyChanged -= OnContentPropertyChanged;
			}

			base.OnDestroy();
		}

		protected override void OnPropertyCreated(RuntimeBlockProperty property)
		{
			base.OnPropertyCreated(property);

			// The hard cast throws if a property with K's identifier is not a
			// RuntimeBlockProperty<bool>.
			if (property.Descriptor.Identifier == SEA.K.PropertyDescriptor.Identifier)
			{
				var runtimeProperty = (RuntimeBlockProperty<bool>) property;
				var pPortVisible = GetPort<bool, bool>(SEA.bdd);
				// Mirrors the new K property value onto the bdd port at creation time, before any
				// change event fires.
				pPortVisible?.SetValueFromOwner(this, runtimeProperty.Value);
			}
		}

		protected override void OnPortCreated(RuntimePort port)
		{
			base.OnPortCreated(port);

			if (port.PortDescriptor == SEA.K.PortDescriptor)
			{
				// Only data ports carry a value, so other port kinds for K's descriptor are
				// ignored.
				var pVisible = port as RuntimeDataPort;
				if (pVisible != null)
				{
					var pPortVisible = GetPort<bool, bool>(SEA.bdd);
					pPortVisible?.SetValueFromOwner(this, pVisible.CurrentValue);
				}
			}
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();
			// After base initialisation, reads AP's ApRect.PropertyVisible and copies its value to
			// bdd, replacing the constructor's default of true.
			var property = AP?.GetProperty(ApRect.PropertyVisible);
			if (property != null)
			{
				var pPortVisible = GetPort<bool, bool>(SEA.bdd);
				pPortVisible?.SetValueFromOwner(this, property.Value);
			}
		}

		protected override void OnPropertyChanged(RuntimeBlockProperty property)
		{
			base.OnPropertyChanged(property);

			var apIFrame = AP;
			if (apIFrame != null)
			{
				// Dispatches on descriptor identifier. The visibility value goes to XP as a bool
				// and the URL as a string; properties of the wrong type are skipped.
				if (property.Descriptor.Identifier == SEA.K.PropertyDescriptor.Identifier)
				{
					var boolProperty = property as RuntimeBlockProperty<bool>;
					if (boolProperty != null)
					{
						apIFrame.XP(boolProperty.Value);
					}
				}
				else if (property.Descriptor.Identifier == SEA.bdb.PropertyDescriptor.Identifier)
				{
					var apIFrameUrlProperty = property as RuntimeBlockProperty<string>;
					if (apIFrameUrlProperty != null)
					{
						apIFrame.XP(apIFrameUrlProperty.Value);
					}
				}
			}
		}

		/// <summary>
		/// Returns false only when AP is null. Otherwise it returns true, except on the K branch,
		/// whose result comes from port.GetValue.
		/// </summary>
		protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
		{
			waitingForBlocks = null;
			bool result = false;

			var apIFrame = AP;
			if (apIFrame != null)
			{
				result = true;

				if (initiator != null && initiatorDescriptor != null)
				{
					if (initiatorDescriptor == SEA.bdb.PortDescriptor)
					{
						var pUrl = GetPort(SEA.bdb.PortDescriptor) as RuntimeDataPort<string>;
						if (pUrl != null)
						{
							apIFrame.XP(pUrl.CurrentValue);
						}
					}
					else if (initiatorDescriptor == SEA.K.PortDescriptor)
					{
                        RuntimeDataPort<bool> port = (RuntimeDataPort<bool>)GetPort(SEA.K.PortDescriptor);
                        // GetValue may fill waitingForBlocks. The caller gets that list back, and
                        // XP is only called once the value is ready with nothing to wait on.
                        result = port.GetValue(port, out bool portValue, out waitingForBlocks);
						if (result == true && waitingForBlocks == null)
						{
							apIFrame.XP(portValue);
						}
					}
					else if (initiatorDescriptor == SEA.bdd) //Visible
					{
						// bdd and bdc are refreshed from AP.Data only while _isRescheduling is
						// true. Any other run started from these ports leaves them unchanged.
						if (_isRescheduling == true)
						{
							RuntimeDataPort<bool> pVisible = GetPort<bool, bool>(SEA.bdd);
							pVisible?.SetValueFromOwner(this, apIFrame.Data.IsVisible);
						}
					}
					else if (initiatorDescriptor == SEA.bdc) //Url
					{
						if (_isRescheduling == true)
						{
							RuntimeDataPort<string> pUrl = GetPort<string, string>(SEA.bdc);
							pUrl?.SetValueFromOwner(this, apIFrame.Data.Url);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Order matters here. Connected port values reach XP first and the block property value is
		/// passed last, so a property overrides a connected value. For example, with URL "a" on a
		/// connection and "b" in the property, XP receives "a", "a" and then "b".
		/// </summary>
		protected override void M(ARW rectangle, ARW context)
		{
			base.M(rectangle, context);
			if (context != null)
			{
				var pUrl = GetPort(SEA.bdb.PortDescriptor) as RuntimeDataPort<string>;
				if (pUrl != null)
				{
					for (int i = 0; i < pUrl.Connections.Count; i++)
					{
						var connection = pUrl.Connections[i];
						var outPropertyPort = connection.OutPort as RuntimeDataPort<string>;
						if (outPropertyPort != null)
						{
							context.XP(outPropertyPort.CurrentValue);
						}
					}
				}

				var apIFrameUrl = (RuntimeDataPort<string>)GetPort(SEA.bdb.PortDescriptor);
				if (apIFrameUrl != null)
				{
					// isDefaultUrl stays true only when no connection supplies a string port. In
					// that case bdc reports AP's own Data.Url instead.
					bool isDefaultUrl = true;
					for (int i = 0; i < apIFrameUrl.Connections.Count; i++)
					{
						var connection = apIFrameUrl.Connections[i];
						var outPropertyPort = connection.OutPort as RuntimeDataPort<string>;
						if (outPropertyPort != null)
						{
							context.XP(outPropertyPort.CurrentValue);
							isDefaultUrl = false;
							break;
						}
					}

					if (isDefaultUrl == true)
					{
						var apIFrameUrlPort = GetPort<string, string>(SEA.bdc);
						if (apIFrameUrlPort != null)
						{
							apIFrameUrlPort.SetValueFromOwner(this, context.Data.Url);
						}
					}
				}

				var apIFrameUrlProperty = (RuntimeBlockProperty<string>)WP(SEA.bdb.PropertyDescriptor);
				if (apIFrameUrlProperty != null)
				{
					context.XP(apIFrameUrlProperty.Value);
				}

				var pVisible = (RuntimeDataPort<bool>)GetPort(SEA.K.PortDescriptor);
				if (pVisible != null)
				{
					// Same fallback for visibility: with no connected bool port, bdd takes
					// context.Data.IsVisible.
					bool isDefaultValue = true;
					for (int i = 0; i < pVisible.Connections.Count; i++)
					{
						var connection = pVisible.Connections[i];
						var outPropertyPort = connection.OutPort as RuntimeDataPort<bool>;
						if (outPropertyPort != null)
						{
							context.XP(outPropertyPort.CurrentValue);
							isDefaultValue = false;
							break;
						}
					}

					if (isDefaultValue == true)
					{
						var pPortVisible = GetPort<bool, bool>(SEA.bdd);
						if (pPortVisible != null)
						{
							pPortVisible.SetValueFromOwner(this, context.Data.IsVisible);
						}
					}
				}

				var pVisibleProperty = (RuntimeBlockProperty<bool>)WP(SEA.K.PropertyDescriptor);
				if (pVisibleProperty != null)
				{
					context.XP(pVisibleProperty.Value);
				}
			}
		}

		/// <summary>
		/// A new connection into the URL or visibility input re-sends the resolved value via GetUrl
		/// or GetVisible.
		/// </summary>
		protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
		{
			base.OnPortConnected(connection);

			var apIFrame = AP;
			if (apIFrame != null)
			{
				if (connection.InPort.PortDescriptor == SEA.bdb.PortDescriptor)
				{
					apIFrame.XP(GetUrl());
				}
				else if (connection.InPort.PortDescriptor == SEA.K.PortDescriptor)
				{
					apIFrame.XP(GetVisible());
				}
			}
		}

		private void OnContentPropertyChanged(object sender, ValueEventArgs<RuntimeProperty> e)
		{
			var apIFrame = AP;
			// AP may raise events for properties owned by other objects, so only events whose
			// OwnerObject is AP itself are mirrored.
			if ((apIFrame != null) && (apIFrame == e.Value.OwnerObject))
			{
				if (e.Value.Description == ApIFrame.PropertyUrl)
				{
					var port = this.GetPort<string, string>(SEA.bdc);
					if (port != null)
					{
						var property = e.Value;
						// property.Value is handed to SetValueFromOwner unchanged, so its runtime
						// type must suit the string port.
						port.SetValueFromOwner(this, property.Value);
					}
				}
				else if (e.Value.Description == ApRect.PropertyVisible)
				{
					var pPortVisible = GetPort<bool, bool>(SEA.bdd);
					if (pPortVisible != null)
					{
						var property = e.Value;
						pPortVisible.SetValueFromOwner(this, property.Value);
					}
				}
			}
		}

		/// <summary>
		/// Resolution order is the block property, then the K port's current value, then true when
		/// neither exists.
		/// </summary>
		private bool GetVisible()
		{
			bool result = true;
			var pVisibleProperty = WP(SEA.K.PropertyDescriptor) as RuntimeBlockProperty<bool>;
			if (pVisibleProperty != null)
			{
				result = pVisibleProperty.Value;
			}
			else
			{
				// The cast throws if the port exists but is not a RuntimeDataPort<bool>.
				RuntimeDataPort<bool> pVisible = (RuntimeDataPort<bool>)GetPort(SEA.K.PortDescriptor);
				if (pVisible != null)
				{
					result = pVisible.CurrentValue;
				}
			}

			return result;
		}

		/// <summary>
		/// Resolution order mirrors GetVisible: the bdb property, then the bdb port, then an empty
		/// string.
		/// </summary>
		private string GetUrl()
		{
			string result = "";
			var apIFrameUrlProperty = WP(SEA.bdb.PropertyDescriptor) as RuntimeBlockProperty<string>;
			if (apIFrameUrlProperty != null)
			{
				result = apIFrameUrlProperty.Value;
			}
			else
			{
				RuntimeDataPort<string> pUrl = (RuntimeDataPort<string>)GetPort(SEA.bdb.PortDescriptor);
				if (pUrl != null)
				{
					result = pUrl.CurrentValue;
				}
			}

			return result;
		}
	}

	#endregion
	#region Factory

	/// <summary>
	/// Registered under SEA.P, the same value the block passes to its base constructor, so factory
	/// and block types line up.
	/// </summary>
	internal sealed class IFrameBlockFactory : RuntimeBlockFactory
	{
		#region Variables

		/// <summary>
		/// Both fields are captured at construction. _content is shared by every block this factory
		/// creates.
		/// </summary>
		private readonly RuntimeContent _content;
		private readonly IDesignTimeWorkflowModel _designTimeWorkflowModel;

		#endregion

		#region Constructor

		public IFrameBlockFactory(RuntimeContent content, IDesignTimeWorkflowModel workflowModel) : base(SEA.P)
		{
			_content = content;
			_designTimeWorkflowModel = workflowModel;
		}

		#endregion

		#region Overrides of RuntimeBlockFactory

		internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel,
										INotifyInitialized workflowModelContext,
										Guid blockId,
										object properties,
										WorkflowScheduleModes scheduleType,
										Guid workflowModelBlockId)
		{
			IFrameBlock block = null;

			// Returns null when the design-time model has no block with this id.
			var designBlock = _designTimeWorkflowModel.FindBlockByBlockId(blockId);
			if (designBlock != null)
			{
				// The arguments are passed in this exact position order. blockId fills the
				// targetId parameter, and designBlock.TargetId fills the string blockId parameter.
				block = new IFrameBlock(workflowModel, workflowModelContext, _content, blockId, properties, designBlock.TargetId, scheduleType, workflowModelBlockId);
			}

			return block;
		}

		#endregion
	}

	#endregion
}
