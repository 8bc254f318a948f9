/*
 * Specializes the GlassTouch endpoint for a device with a jog knob and a play/pause key. Jog
 * events arrive through the base's jog hook, and each distinct raw value is decoded to a 0–100
 * knob position. The wrapped difference from the previous position is added to a running jog
 * value, which is clamped to the min/max properties and published. An optional absolute-offset
 * input port can overwrite that running value. This class handles the play/pause toggle property
 * itself and leaves every other property to the base.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Utils;
using Torverex.Contracts.LogicEngine;
using Torverex.Contracts.OldRenderEngine;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces.EBus;
using SympholightCore.Workflow.Blocks.Endpoints.Engine;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Endpoints
{
	/// <summary>Implements the T6R block.</summary>
	internal sealed class T6RBlock : GlassTouchEndpointBase
	{
		/// <summary>
		/// _portJogIncrement receives the decoded 0–100 knob position, while _propJogIncrementAbs,
		/// which is a data port, receives the per-event delta.
		/// </summary>
		private readonly RuntimeDataPort<double> _portJogIncrement;
		private readonly RuntimeDataPort<double> _portJogValue;
		private readonly RuntimeDataPort<double> _propJogIncrementAbs;

		private readonly RuntimeEventOutPort _portJogReset;

		private readonly RuntimeBlockProperty<double> _propJogMinValue;
		private readonly RuntimeBlockProperty<double> _propJogMaxValue;

		/// <summary>
		/// Not readonly: it follows whichever PortJogIncrementAbsoluteOffset port currently exists,
		/// and is null when there is none.
		/// </summary>
		private RuntimeDataPort<double> _portJogIncrementAbs;

		/// <summary>
		/// _lastJogData drops repeated raw values. A NaN _lastKnobPos restarts accumulation on the
		/// next active event. _jogFirstHit records whether the previous distinct event had bit 0x80
		/// set.
		/// </summary>
		private uint _lastJogData				= 0;
		private double _lastKnobPos				= 0;
		private double _jogValue				= 0;
		private bool _jogFirstHit				= false;

		#region // Runtime behavior

		/// <summary>Called when a property has changed.</summary>
		/// <param name="property">The property that has changed.</param>
		protected override void OnPropertyChanged(RuntimeBlockProperty property)
		{
			// Only the play/pause toggle property is handled here, using the button at index 7.
			// All other properties fall through to the base.
			if (GlassTouchT6RBlock.ButtonPlayPauseIsToggleButton == property.Descriptor)
			{
				GlassTouchButton btnPlayPause = _buttons[7];
				if (property.Descriptor.Identifier.Equals(btnPlayPause.IsToggleButton.Identifier))
				{
					btnPlayPause.IsPressed.SetValueFromOwner(this, false);

					if (btnPlayPause.IsToggleButton.Value)
					{
						//	Toggle button.
						btnPlayPause.SinglePush = btnPlayPause.DoublePush = btnPlayPause.LongPushStart = btnPlayPause.LongPushEnd = null;
						btnPlayPause.ToggleOn = (RuntimeEventOutPort)GetPort(GlassTouchT6RBlock.ButtonPlayPauseToggleOn);
						btnPlayPause.ToggleOff = (RuntimeEventOutPort)GetPort(GlassTouchT6RBlock.ButtonPlayPauseToggleOff);
					}
					else
					{
						//	Push butons.
						btnPlayPause.SinglePush = (RuntimeEventOutPort)GetPort(GlassTouchT6RBlock.ButtonPlayPauseShortPush);
						btnPlayPause.LongPushStart = (RuntimeEventOutPort)GetPort(GlassTouchT6RBlock.ButtonPlayPauseLongPushStart);
						btnPlayPause.LongPushEnd = (RuntimeEventOutPort)GetPort(GlassTouchT6RBlock.ButtonPlayPauseLongPushStop);
						btnPlayPause.DoublePush = (RuntimeEventOutPort)GetPort(GlassTouchT6RBlock.ButtonPlayPauseDoublePress);

						btnPlayPause.ToggleOn = btnPlayPause.ToggleOff = null;
					}
				}
			}
			else
			{
				base.OnPropertyChanged(property);
			}
		}

		protected override void OnPortCreated(RuntimePort port)
		{
			base.OnPortCreated(port);

			// If a port already exists, the handler is detached from the old instance first, so
			// only one port ever feeds _PortJogIncAbsChanged.
			if (port.PortDescriptor == GlassTouchT6RBlock.PortJogIncrementAbsoluteOffset)
			{
				if (_portJogIncrementAbs != null)
				{
					_portJogIncrementAbs.ValueChanged -= _PortJogIncAbsChanged;
					_portJogIncrementAbs = null;
				}

				_portJogIncrementAbs = (RuntimeDataPort<double>)port;
				_portJogIncrementAbs.ValueChanged += _PortJogIncAbsChanged;
			}
		}

		protected override void OnPortRemoved(RuntimePort port)
		{
			base.OnPortRemoved(port);

			if (port.PortDescriptor == GlassTouchT6RBlock.PortJogIncrementAbsoluteOffset)
			{
				if (_portJogIncrementAbs != null)
				{
					_portJogIncrementAbs.ValueChanged -= _PortJogIncAbsChanged;
					_portJogIncrementAbs = null;
				}
			}
		}

		#endregion

		#region // Reacting to device events

		/// <summary>Process EBUS endpoint jog modification event.</summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event arguments.</param>
		protected override void _ProcessEBusEndpointJogModifyEvent(object sender, EBusEndpointEventArgs e)
		{
			base._ProcessEBusEndpointJogModifyEvent(sender, e);

			// A repeated identical report changes nothing and publishes nothing.
			if (e.Data != _lastJogData)
			{
				_lastJogData = e.Data;

				// The low 7 bits (0–127) are scaled to 0–100, so raw 64 gives 64/127*100 ≈ 50.39.
				double pos = ((double)(e.Data & 0x0000007f)) / 127 * 100f;

				_portJogIncrement.SetValueFromOwner(this, pos);

				uint posMask = e.Data & 0x00000080;

				// Movement accumulates only while bit 0x80 is set. The first event of such a run
				// triggers JogReset, but only after the new value has been published.
				if (posMask != 0)
				{
					bool triggerJogReset = !_jogFirstHit;
					_jogFirstHit = true;

					// On a NaN position, the delta for this event becomes 0. The jog value is
					// seeded from the absolute-offset port when one exists, and is 0 otherwise.
					if (double.IsNaN(_lastKnobPos))
					{
						//	Reset position after absolute mode hit.
						_lastKnobPos = pos;
						_jogValue = 0;

						//	Update initial jogValue when hiting C6M
						if (_portJogIncrementAbs != null)
						{
							double c6mSetPoint;
							List<RuntimeBlock> waitingForBlocks;
							_portJogIncrementAbs.GetValue(null, out c6mSetPoint, out waitingForBlocks);
							_jogValue = c6mSetPoint;
						}
					}

					// Corrects for crossing the 0/100 seam. Going from 95 to 3 gives -92,
					// corrected to +8, and going from 3 to 95 gives 92, corrected to -8.
					double posDelta = pos - _lastKnobPos;
					if (posDelta > 90)
					{
						posDelta -= 100;
					}
					else if (posDelta < -90)
					{
						posDelta += 100;
					}

					_jogValue += posDelta;
					_ClampAndReportJogIncrementAbs();

					_propJogIncrementAbs.SetValueFromOwner(this, posDelta);

					_lastKnobPos = pos;

					if (triggerJogReset)
					{
						_portJogReset.Trigger();
					}
				}
				else
				{
					// Clearing the flag makes the next event with bit 0x80 set trigger JogReset
					// again.
					_jogFirstHit = false;
				}
			}
		}

		/// <summary>
		/// Adds code 0x2000 as index 7, the play/pause button index used in OnPropertyChanged.
		/// Other unknown codes still yield -1.
		/// </summary>
		protected override int _ConvertKeyDataToKeyIndexForT66AndT66L(int data)
		{
			int result = base._ConvertKeyDataToKeyIndexForT66AndT66L(data);
			if (result == -1)
			{
				switch (data)
				{
					case 0x2000:
						result = 7;
						break;
					default:
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// An external write replaces the running jog value outright; the value is then clamped and
		/// republished the same way as knob movement.
		/// </summary>
		private void _PortJogIncAbsChanged(object sender, ValueChangedEventArgs<object> e)
		{
			if (_portJogIncrementAbs != null)
			{
				double jogValue;
				List<RuntimeBlock> waitingForBlocks;
				_portJogIncrementAbs.GetValue(null, out jogValue, out waitingForBlocks);
				_jogValue = jogValue;
				_ClampAndReportJogIncrementAbs();
			}
		}

		/// <summary>
		/// The value is clamped in place, so accumulation continues from the bound. With max 100, a
		/// further +8 step leaves it at 100 and a -8 step gives 92.
		/// </summary>
		private void _ClampAndReportJogIncrementAbs()
		{
			if (_jogValue < _propJogMinValue.Value)
			{
				_jogValue = _propJogMinValue.Value;
			}
			else if (_jogValue > _propJogMaxValue.Value)
			{
				_jogValue = _propJogMaxValue.Value;
			}

			_portJogValue.SetValueFromOwner(this, _jogValue);
		}
		#endregion
	}
}
