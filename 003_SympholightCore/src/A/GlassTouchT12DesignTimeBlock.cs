/*
 * Builds the design-time model of a twelve-button GlassTouch block. The constructor passes the T12
 * block type and layout data to the GlassTouchDesignTimeBlock base. It then fills the inherited
 * _portSortOrder map so that each port identifier gets a fixed position. The order is: LED ports
 * and the beep first, then each button event kind for buttons 1 to 12, then the toggle-on and
 * toggle-off groups, each starting with its all-buttons port.
 */
using System;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.OldRenderEngine;
using Newtonsoft.Json;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Model;

namespace A
{
	internal sealed class GlassTouchT12DesignTimeBlock : GlassTouchDesignTimeBlock
	{
		public GlassTouchT12DesignTimeBlock(IDesignTimeWorkflowModel workflowModel, string name, string picture, double top, double left, Guid position, Guid id, WorkflowScheduleModes schMode, Guid scopeId)
			: base(workflowModel, GlassTouchT12Block.Type, name, picture, top, left, position, id, schMode, scopeId)
		{
			// Runs after the base constructor has finished, so every port identifier is ranked
			// before the block is handed back to the caller.
			InitializePortSortOrder();
		}

		private void InitializePortSortOrder()
		{
			// num counts up from 0 across 101 ports. LED on/off is 0, LEDs 1-12 are 1-12, and the
			// beep is 13. The all-buttons pressed port is 14, the five per-button event loops take
			// 15-74, toggle-on takes 75-87 and toggle-off takes 88-100.
			int num = 0;
			_portSortOrder[GlassTouchBlock.LedOnOffState.Identifier] = num++;
			for (int i = 1; i <= 12; i++)
			{
				_portSortOrder[GlassTouchBlock.GetLedStateIdentifier(i.ToString())] = num++;
			}
			_portSortOrder[GlassTouchBlock.BeepOnce.Identifier] = num++;
			_portSortOrder[GlassTouchBlock.ButtonOnOffIsPressed.Identifier] = num++;
			for (int i = 1; i <= 12; i++)
			{
				_portSortOrder[GlassTouchBlock.GetButtonIsPressedIdentifier(i.ToString())] = num++;
			}
			for (int i = 1; i <= 12; i++)
			{
				_portSortOrder[GlassTouchBlock.GetButtonShortPushIdentifier(i.ToString())] = num++;
			}
			for (int i = 1; i <= 12; i++)
			{
				_portSortOrder[GlassTouchBlock.GetButtonLongPushStartIdentifier(i.ToString())] = num++;
			}
			for (int i = 1; i <= 12; i++)
			{
				_portSortOrder[GlassTouchBlock.GetButtonLongPushStopIdentifier(i.ToString())] = num++;
			}
			for (int i = 1; i <= 12; i++)
			{
				_portSortOrder[GlassTouchBlock.GetButtonDoublePressIdentifier(i.ToString())] = num++;
			}
			// The all-buttons toggle-on port comes before its per-button loop, so it lands at 75
			// and button 1's toggle-on lands at 76.
			_portSortOrder[GlassTouchBlock.ButtonOnOffToggleOn.Identifier] = num++;
			for (int i = 1; i <= 12; i++)
			{
				_portSortOrder[GlassTouchBlock.GetButtonToggleOnIdentifier(i.ToString())] = num++;
			}
			_portSortOrder[GlassTouchBlock.ButtonOnOffToggleOff.Identifier] = num++;
			for (int i = 1; i <= 12; i++)
			{
				_portSortOrder[GlassTouchBlock.GetButtonToggleOffIdentifier(i.ToString())] = num++;
			}
		}
	}
}
