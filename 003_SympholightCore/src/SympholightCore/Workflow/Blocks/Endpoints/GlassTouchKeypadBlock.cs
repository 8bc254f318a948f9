/*
 * Specializes the GlassTouch endpoint base for a twelve-button keypad. The constructor fills the
 * shared button list with each button's ports and properties. The decoding override maps six more
 * single-bit key codes. The base class then uses these buttons to turn key events into press
 * timing, LED updates and event-port triggers.
 */
using System;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Endpoints
{
	/// <summary>Implements a GlassTouch keypad block with twelve configurable buttons.</summary>
	internal sealed class GlassTouchKeypadBlock : GlassTouchEndpointBase
	{
		#region // Construction, destruction, etc.

		public GlassTouchKeypadBlock(RuntimeWorkflowModel workflowModel,
			INotifyInitialized initializedNotifier,
			IBlockType blockType,
			DevicesManager devicesManager,
			FunctionalInterfaceProvider functionalInterfaceProvider,
			Guid id,
			object parameters,
			WorkflowScheduleModes scheduleMode,
			Guid parentId,
			Guid targetId)
			: base(workflowModel, initializedNotifier, blockType, devicesManager, functionalInterfaceProvider, id, parameters, scheduleMode, parentId, targetId)
		{
			// Identifiers run from 1 through 12, but each button is appended, so the button with
			// identifier "1" sits at _buttons[0] and the one with "12" at _buttons[11].
			for (int i = 1; i <= 12; ++i)
			{
				string index = i.ToString();
				GlassTouchButton btn = new GlassTouchButton();
				// Both the push ports and the toggle ports are fetched and cast directly. When
				// IsToggleButton changes later, the base OnPropertyChanged nulls out whichever set
				// does not apply.
				btn.IsPressed = (RuntimeDataPort<bool>)GetPort(GlassTouchBlock.GetButtonIsPressedIdentifier(index));
				btn.SinglePush = (RuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonShortPushIdentifier(index));
				btn.LongPushStart = (RuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonLongPushStartIdentifier(index));
				btn.LongPushEnd = (RuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonLongPushStopIdentifier(index));
				btn.DoublePush = (RuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonDoublePressIdentifier(index));
				btn.ToggleOn = (RuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonToggleOnIdentifier(index));
				btn.ToggleOff = (RuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonToggleOffIdentifier(index));
				btn.IsToggleButton = (RuntimeBlockProperty<bool>)GetProperty(GlassTouchBlock.GetIsToggleButtonIdentifier(index));
				btn.LedRepresentsInternalButtonState = (RuntimeBlockProperty<bool>)GetProperty(GlassTouchBlock.GetLedRepresentsInternalButtonStateIdentifier(index));
				_buttons.Add(btn);
			}
		}

		#endregion

		#region // Reacting to device events

		/// <summary>
		/// Codes the base does not recognize (it returns -1) are checked against six more
		/// single-bit values, so 0x0200 maps to 9. Any other value still yields -1, which the key
		/// handlers ignore.
		/// </summary>
		protected override int _ConvertKeyDataToKeyIndexForT66AndT66L(int data)
		{
			int result = base._ConvertKeyDataToKeyIndexForT66AndT66L(data);
			if (result == -1)
			{
				switch (data)
				{
					case 0x0080:
						result = 7;
						break;
					case 0x0100:
						result = 8;
						break;
					case 0x0200:
						result = 9;
						break;
					case 0x0400:
						result = 10;
						break;
					case 0x0800:
						result = 11;
						break;
					case 0x1000:
						result = 12;
						break;
					default:
						break;
				}
			}
			return result;
		}

		#endregion
	}
}
