using Torverex.Base.Utils;
using Torverex.Contracts.LogicEngine;
using Torverex.Contracts.OldRenderEngine;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces.EBus;
using Newtonsoft.Json.Linq;
using SympholightCore.Workflow.Blocks.Endpoints.Engine;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Collections.Generic;

namespace SympholightCore.Workflow.Blocks.Endpoints
{
	using Math = System.Math;

	/// <summary>Base for one of the many GlassTouch endpoint types.</summary>
	internal abstract partial class GlassTouchEndpointBase : SingleFunctionalInterfaceBlockBase
	{
		/// <summary>
		/// One entry per button, indexed by the button index that the key-data conversion returns;
		/// index 0 is the button driven by the block-level LED port.
		/// </summary>
		protected readonly List<GlassTouchButton> _buttons;

		private static long _sEventDetectorsTimerIntervalInMicros		= 10000; //	Needs to be low enough to be able to trigger both short push and press, plus a little margin.

		/// <summary>
		/// One slot per LED on the bus (0 to 32); slot 31 carries the beep request rather than a
		/// button LED, and the whole array is sent on every change.
		/// </summary>
		private readonly EBusLedState[] _busLedState					= { new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState(), new EBusLedState() };

		private long _lastBeepTime										= 0;

		private bool _beepOnChange										= false;
		/// <summary>
		/// Default long-push threshold of 1,000,000 µs (1 s); the LongPushThreshold property
		/// replaces it, given in milliseconds.
		/// </summary>
		private long _longPushThresholdInMicros							= 1000000;

		protected IEBusEndpoint _eBusEndpoint							= null;

		#region // Construction, destruction, etc.

		/// <summary>Destroy this instance.</summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			_UnsubscribeFromEBusEndpointEvents(_eBusEndpoint);
		}

		#endregion

		#region // LED state management

		/// <summary>Set LED state.</summary>
		/// <param name="index">Button or area index.</param>
		/// <param name="newState">New LED state.</param>
		/// <param name="doBeepIfNeeded">Beep if beep is required.</param>
		protected void _SetLedState(int index, EBusLedState newState, bool doBeepIfNeeded)
		{
			long t = HighResolutionCounter.MicrosValue;
			// A non-beeping update within 5,000 µs (5 ms) of a beep keeps slot 31 on, so a quick
			// follow-up write does not cancel the beep just sent.
			if ((!doBeepIfNeeded) && (t - _lastBeepTime < 5000))
			{
				//	Keep the beep flag set, because a beep was requested only a moment ago.
				doBeepIfNeeded = true;
			}
			else if (doBeepIfNeeded)
			{
				//	Actually beeping, so update last beep time.
				_lastBeepTime = t;
			}

			//	Set LED state.
			_busLedState[index] = newState;

			//	Set beep state.
			_busLedState[31] = (doBeepIfNeeded) ? EBusLedState.On : EBusLedState.Off;

			//	Tell hardware.
			_eBusEndpoint?.SetLedState(_busLedState);
		}

		#endregion

		#region // Runtime behavior

		/// <summary>Internal run method that each overriding class must implement.</summary>
		/// <param name="initiator">Triggering object.</param>
		/// <param name="initiatorDescriptor">Descriptor of <paramref name="initiator"/>.</param>
		/// <param name="remoteInitiator">The remote runtime port that triggered the runtime process.</param>
		/// <param name="waitingForBlocks">If the block must wait for other blocks' execution, it must set this out parameter to a non-null list containing them.</param>
		/// <param name="blockRequestedReschedule">Set to true if the block has requested manually to be rescheduled.</param>
		/// <returns><c>true</c> if block is not blocked by other concurrent blocks.</returns>
		protected override bool RunInternal(object initiator,
			object initiatorDescriptor,
			RuntimePort remoteInitiator,
			out List<RuntimeBlock> waitingForBlocks,
			ref bool blockRequestedReschedule)
		{
			waitingForBlocks = null;

			// The block-level LED port always drives slot 0.
			if (initiatorDescriptor == GlassTouchBlock.LedOnOffState)
			{
				//	Some workflow driven it.
				RuntimeDataPort<long> ledOnOffState = (RuntimeDataPort<long>)initiator;
				_SetLedState(0, (EBusLedState)ledOnOffState.CurrentValue, false);
			}
			else if (initiatorDescriptor == GlassTouchBlock.BeepOnce)
			{
				//	Force beep.
				_lastBeepTime = HighResolutionCounter.MicrosValue;
				_busLedState[31] = EBusLedState.On;
				_eBusEndpoint?.SetLedState(_busLedState);
			}
			else
			{
				// Starts at 1 because slot 0 is driven by the block-level LED port handled above;
				// the first match wins.
				for (int i = 1, len = _buttons.Count; i < len; ++i)
				{
					RuntimeDataPort<long> ledState = _buttons[i].LedState;
					if ((ledState != null) && (initiator == ledState))
					{
						//	Some workflow driven a single button LED.
						_SetLedState(i, (EBusLedState)ledState.CurrentValue, false);
						break;
					}
				}
			}

			return true;
		}

		/// <summary>Called when a property has changed.</summary>
		/// <param name="property">The property that has changed.</param>
		protected override void OnPropertyChanged(RuntimeBlockProperty property)
		{
			base.OnPropertyChanged(property);

			if (GlassTouchBlock.BeepOnChange == property.Descriptor)
			{
				RuntimeBoolBlockProperty prop = (RuntimeBoolBlockProperty)property;
				_beepOnChange = prop.Value;
			}
			else if (GlassTouchBlock.LongPushThreshold == property.Descriptor)
			{
				RuntimeLongBlockProperty prop = (RuntimeLongBlockProperty)property;
				//	Sanitize input: 0 min.
				_longPushThresholdInMicros = Math.Max(0L, prop.Value * 1000);
			}
			else
			{
				//	Check whether property fits a button.
				for (int i = 0, len = _buttons.Count; i < len; ++i)
				{
					GlassTouchButton btn = _buttons[i];

					// Switching between toggle and push mode clears the pressed state and any
					// pending short or long push, so no timer report fires for the old mode.
					if (property.Descriptor.Identifier.Equals(btn.IsToggleButton.Identifier))
					{
						string index = i.ToString();
						btn.IsPressed.SetValueFromOwner(this, false);
						btn.ShortPushTime = 0;
						btn.LongPushStartTime = 0;

						if (btn.IsToggleButton.Value)
						{
							//	Toggle button.
							btn.SinglePush = btn.DoublePush = btn.LongPushStart = btn.LongPushEnd = null;
							btn.ToggleOn = (RuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonToggleOnIdentifier(index));
							btn.ToggleOff = (RuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonToggleOffIdentifier(index));
						}
						else
						{
							//	Push butons.
							btn.SinglePush = (RuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonShortPushIdentifier(index));
							btn.LongPushStart = (RuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonLongPushStartIdentifier(index));
							btn.LongPushEnd = (RuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonLongPushStopIdentifier(index));
							btn.DoublePush = (RuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonDoublePressIdentifier(index));

							btn.ToggleOn = btn.ToggleOff = null;

							// Push mode starts with the LED off; toggle mode leaves the LED as it
							// is.
							_SetLedState(i, 0, false);
						}
						break;
					}
					else if (property.Descriptor.Identifier.Equals(btn.LedRepresentsInternalButtonState.Identifier))
					{
						if (btn.LedRepresentsInternalButtonState.Value)
						{
							//	Represent internal state.
							_SetLedState(i, btn.IsPressed.CurrentValue ? EBusLedState.On : EBusLedState.Off, false);

							//	Unsubscribe/null custom LED driver port.
							btn.LedState = null;
						}
						else
						{
							//	Set up custom LED driver state.
							btn.LedState = (RuntimeDataPort<long>)GetPort(GlassTouchBlock.GetLedStateIdentifier(i.ToString()));

							if (btn.LedState != null)
							{
								_SetLedState(i, (EBusLedState)btn.LedState.CurrentValue, false);
							}
							else
							{
								_SetLedState(i, 0, false);
							}
						}
						break;
					}
				}
			}
		}

		protected override void _SetTargetDevice(ILiveDevice oldTargetDevice, ILiveDevice newTargetDevice)
		{
			base._SetTargetDevice(oldTargetDevice, newTargetDevice);

			IEBusEndpoint oldTargetEndpoint = oldTargetDevice as IEBusEndpoint;
			_UnsubscribeFromEBusEndpointEvents(oldTargetEndpoint);

			_eBusEndpoint = newTargetDevice as IEBusEndpoint;

			// Clears any pending beep before the new device receives its first full LED state.
			_busLedState[31] = 0;
			_eBusEndpoint?.SetLedState(_busLedState);

			_SubscribeToEBusEndpointEvents(_eBusEndpoint);
		}

		protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
		{
			// Unsubscribes before the base call, because the base call can replace TargetDevice
			// and the old endpoint would otherwise keep calling these handlers.
			_UnsubscribeFromEBusEndpointEvents(_eBusEndpoint);
			base.OnTargetIdChanged(newTargetId, oldTargetId);
			_eBusEndpoint = TargetDevice?.LiveDevice as IEBusEndpoint;

			_busLedState[31] = 0;
			_eBusEndpoint?.SetLedState(_busLedState);

			_SubscribeToEBusEndpointEvents(_eBusEndpoint);
		}

		protected override void OnIsTargetValidChanged(bool isTargetValid)
		{
			base.OnIsTargetValidChanged(isTargetValid);

			if (isTargetValid)
			{
				_eBusEndpoint = TargetDevice?.LiveDevice as IEBusEndpoint;

				_busLedState[31] = 0;
				_eBusEndpoint?.SetLedState(_busLedState);

				_SubscribeToEBusEndpointEvents(_eBusEndpoint);
			}
			else
			{
				_UnsubscribeFromEBusEndpointEvents(_eBusEndpoint);
				_eBusEndpoint = null;
			}
		}

		protected override void OnTimerElapsed(long eventTimeInMicros)
		{
			base.OnTimerElapsed(eventTimeInMicros);

			//	Event detectors.
			for (int i = 0; i < _buttons.Count; ++i)
			{
				GlassTouchButton btn = _buttons[i];

				//	Check whether long push start must be reported.
				if ((btn.LastPressTime > btn.LastReleaseTime)
					&& (btn.LongPushStartTime > 0)
					&& (btn.LongPushStartTime <= eventTimeInMicros))
				{
					//	Long push start.
					btn.ShortPushTime = 0;
					// Clearing both times makes the long push fire once, and cancels the short
					// push scheduled by the same press.
					btn.LongPushStartTime = 0;
					btn.LongPushStart.Trigger();
					btn.IsHandlingLongPush = true;
				}
				else if ((btn.LastPressTime < btn.LastReleaseTime)
					&& (btn.ShortPushTime > 0)
					&& (btn.ShortPushTime < eventTimeInMicros))
				{
					//	Report short push.
					btn.ShortPushTime = 0;
					btn.SinglePush?.Trigger();
				}

				//	Check whether LED must be reset.
				if ((btn.LastPressTime < btn.LastReleaseTime)
					&& (btn.ResetLedTime > 0)
					&& (btn.ResetLedTime < eventTimeInMicros))
				{
					_SetLedState(i, 0, false);
					btn.ResetLedTime = 0;
				}
			}
		}
		#endregion

		#region // Reacting to device events

		/// <summary>Process EBUS endpoint key-down event.</summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void _ProcessEBusEndpointKeyDownEvent(object sender, EBusEndpointEventArgs e)
		{
			//	Do nothing by default.
		}

		/// <summary>Process EBUS endpoint key-up event.</summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void _ProcessEBusEndpointKeyUpEvent(object sender, EBusEndpointEventArgs e)
		{
			//	Do nothing by default.
		}


		/// <summary>Process EBUS endpoint jog modification event.</summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event arguments.</param>
		protected virtual void _ProcessEBusEndpointJogModifyEvent(object sender, EBusEndpointEventArgs e)
		{
			//	Do nothing by default.
		}

		/// <summary>Convert the key data of a device event into a button index.</summary>
		/// <param name="data">Key data.</param>
		/// <returns>Button index, or -1 if the key is unknown.</returns>
		protected virtual int _ConvertKeyDataToKeyIndexForT66AndT66L(int data)
		{
			// Each key arrives as a single bit; a value with several bits set maps to -1.
			switch (data)
			{
				case 0x0001: return 0; //0
				case 0x0002: return 1; //1
				case 0x0004: return 2; //2
				case 0x0008: return 3; //3
				case 0x0010: return 4; //4
				case 0x0020: return 5; //5
				case 0x0040: return 6; //6
				default:	 return -1;
			}
		}
		#endregion

		//	eBusEndpoint devices cannot process two events simutaneously, which means that block internal lock
		//	is not necessary here.

		#region // eBusEndpoint events

		private void _eBusEndpoint_KeyPressed(object sender, EBusEndpointEventArgs e)
		{
			int iIndex = _ConvertKeyDataToKeyIndexForT66AndT66L((int)e.Data);

			if ((!Enabled) || (iIndex == -1))
			{
				return;
			}

			GlassTouchButton btn = _buttons[iIndex];

			long time = HighResolutionCounter.MicrosValue;

			//	Debouncing code.
			if ((time - btn.LastPressTime < 10000)
				|| (btn.LastPressTime > btn.LastReleaseTime))
			{
				return;
			}

			bool indicateOnInternally = btn.LedRepresentsInternalButtonState.Value;

			if (btn.IsToggleButton.Value)
			{
				btn.LastPressTime = time;
				btn.IsPressed.SetValueFromOwner(this, !btn.IsPressed.CurrentValue);

				//	Toggle button state.
				if (btn.IsPressed.CurrentValue)
				{
					if (indicateOnInternally)
					{
						_SetLedState(iIndex, EBusLedState.On, _beepOnChange);
					}
					btn.ToggleOn.Trigger();
				}
				else
				{
					if (indicateOnInternally)
					{
						_SetLedState(iIndex, EBusLedState.Off, _beepOnChange);
					}
					btn.ToggleOff.Trigger();
				}
			}
			else
			{
				PortHiddenAttribute phaDoublePress = btn.DoublePush?.Attribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute;
				bool isDoublePushPortVisible = ((phaDoublePress == null) || (!phaDoublePress.Hidden));
				// A second press within 500,000 µs (0.5 s) of the previous press counts as a
				// double push, but only while the double-push port is shown.
				bool handlingDoublePush = ((isDoublePushPortVisible) && ((time - btn.LastPressTime) < 500000));

				btn.LastPressTime = time;
				btn.IsPressed.SetValueFromOwner(this, true);

				if ((!handlingDoublePush) && (indicateOnInternally))
				{
					//	Indicate on state.
					_SetLedState(iIndex, EBusLedState.On, _beepOnChange);
				}

				if (handlingDoublePush)
				{
					//	Reset state (single-click generates "key pressed-released" twice, even while we're handling double push), and report.
					btn.LastPressTime = 0;
					btn.LastReleaseTime = 0;
					btn.ShortPushTime = 0;
					btn.LongPushStartTime = 0;
					btn.IsHandlingLongPush = false;
					btn.DoublePush?.Trigger();

					//	Schedule LED reset, because devices won't send release event during double CLICK,
					//	aka single-click long press.
					btn.ResetLedTime = (indicateOnInternally) ? (time + 500000) : 0;
				}
				else
				{
					//	Check if LongPush port is hidden.
					PortHiddenAttribute phaLongPush = btn.LongPushStart?.Attribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute;
					bool isLongPushPortVisible = ((phaLongPush == null) || (!phaLongPush.Hidden));

					//	Check if SinglePush port is hidden.
					PortHiddenAttribute phaSinglePush = btn.SinglePush?.Attribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute;
					bool isSinglePushPortVisible = ((phaSinglePush == null) || (!phaSinglePush.Hidden));

					btn.IsHandlingLongPush = false;
					// A short push from an earlier press still pending means that press was not a
					// double push, so it is reported now before this press is handled.
					if ((isSinglePushPortVisible) && (btn.ShortPushTime != 0))
					{
						//	Report the short push that is still pending.
						btn.SinglePush?.Trigger();
					}

					// With both long and double push hidden, single push needs no delay and fires
					// on press.
					if ((!isLongPushPortVisible) && (!isDoublePushPortVisible))
					{
						//	Report short push right away, because long and double push have no meaning here.
						btn.ResetLedTime = (indicateOnInternally) ? (time + 500000) : 0;
						btn.SinglePush?.Trigger();
					}
					else if ((!isSinglePushPortVisible) && (!isDoublePushPortVisible))
					{
						//	Report long push right away, because single push has no meaning here.
						btn.LongPushStart?.Trigger();
						btn.IsHandlingLongPush = true;
					}
					else
					{
						if (isSinglePushPortVisible)
						{
							//	Schedule short push report.
							btn.ShortPushTime = time + 500000;
							btn.ResetLedTime = (indicateOnInternally) ? (time + 500000) : 0;
						}

						if (isLongPushPortVisible)
						{
							//	Schedule long push start report.
							btn.LongPushStartTime = time + _longPushThresholdInMicros;
						}
					}
				}
			}

			_ProcessEBusEndpointKeyDownEvent(sender, e);
		}

		private void _eBusEndpoint_KeyReleased(object sender, EBusEndpointEventArgs e)
		{
			int iIndex = _ConvertKeyDataToKeyIndexForT66AndT66L((int)e.Data);

			if ((!Enabled) || (iIndex == -1))
			{
				return;
			}

			GlassTouchButton btn = _buttons[iIndex];

			long time = HighResolutionCounter.MicrosValue;

			// Same 10 ms debounce as key-down; a release without a newer press is dropped.
			if ((time - btn.LastReleaseTime < 10000)
				|| (btn.LastPressTime < btn.LastReleaseTime))
			{
				return;
			}

			btn.LastReleaseTime = time;

			if (!btn.IsToggleButton.Value)
			{
				btn.IsPressed.SetValueFromOwner(this, false);
				// Only a long push that has started gets an end report; this also cancels any LED
				// reset or short push still scheduled.
				if (btn.IsHandlingLongPush)
				{
					_SetLedState(iIndex, 0, false);
					btn.ShortPushTime = 0;
					btn.LongPushStartTime = 0;
					btn.ResetLedTime = 0;
					btn.IsHandlingLongPush = false;
					btn.LongPushEnd?.Trigger();
				}
			}

			_ProcessEBusEndpointKeyUpEvent(sender, e);
		}

		private void _eBusEndpoint_JogModified(object sender, EBusEndpointEventArgs e)
		{
			if (Enabled)
			{
				_ProcessEBusEndpointJogModifyEvent(sender, e);
			}
		}
		#endregion

		#region // Device event subscription / unsubscription

		private void _SubscribeToEBusEndpointEvents(IEBusEndpoint endpoint)
		{
			// Unsubscribing first keeps handlers from being added twice when the same endpoint is
			// subscribed again.
			_UnsubscribeFromEBusEndpointEvents(endpoint);
			if (endpoint != null)
			{
				endpoint.KeyPressed += _eBusEndpoint_KeyPressed;
				endpoint.KeyReleased += _eBusEndpoint_KeyReleased;
				endpoint.JogModified += _eBusEndpoint_JogModified;
			}
		}

		private void _UnsubscribeFromEBusEndpointEvents(IEBusEndpoint endpoint)
		{
			if (endpoint != null)
			{
				endpoint.KeyPressed -= _eBusEndpoint_KeyPressed;
				endpoint.KeyReleased -= _eBusEndpoint_KeyReleased;
				endpoint.JogModified -= _eBusEndpoint_JogModified;
			}
		}

		#endregion

		#region // Button state

		/// <summary>Runtime state and ports of a single button.</summary>
		protected class GlassTouchButton
		{
			public RuntimeDataPort<long> LedState;
			public RuntimeDataPort<bool> IsPressed;
			public RuntimeEventOutPort SinglePush;
			public RuntimeEventOutPort LongPushStart;
			public RuntimeEventOutPort LongPushEnd;
			public RuntimeEventOutPort DoublePush;
			public RuntimeEventOutPort ToggleOn;
			public RuntimeEventOutPort ToggleOff;
			public RuntimeBlockProperty<bool> IsToggleButton;
			public RuntimeBlockProperty<bool> LedRepresentsInternalButtonState;
			public long LastPressTime;
			public long LastReleaseTime;
			public long ShortPushTime;
			public long LongPushStartTime;
			public long ResetLedTime;
			public bool IsHandlingLongPush;
		}

		#endregion
	}
}
