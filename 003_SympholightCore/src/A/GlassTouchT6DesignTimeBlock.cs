/*
 * Builds the design-time model of a six-button GlassTouch block. The constructor passes the T6
 * block type and layout data to the GlassTouchDesignTimeBlock base. It then ranks every port in
 * the inherited _portSortOrder map. The sequence matches the T12 block but loops over buttons 1 to
 * 6, so it yields 53 positions instead of 101.
 */
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Newtonsoft.Json;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Model;
using System;

namespace A
{
	internal sealed class GlassTouchT6DesignTimeBlock : GlassTouchDesignTimeBlock
	{
		public GlassTouchT6DesignTimeBlock(IDesignTimeWorkflowModel workflowModel, string name, string picture, double top, double left, Guid position, Guid id, WorkflowScheduleModes schMode, Guid scopeId)
			: base(workflowModel, GlassTouchT6Block.Type, name, picture, top, left, position, id, schMode, scopeId)
		{
			// Runs after the base constructor has finished, so every port identifier is ranked
			// before the block is handed back to the caller.
			InitializePortSortOrder();
		}

		private void InitializePortSortOrder()
		{
			// num runs from 0 to 52. LED on/off is 0, LEDs 1-6 are 1-6, the beep is 7, and the
			// all-buttons pressed port is 8. The five per-button event loops take 9-38, toggle-on
			// takes 39-45 and toggle-off takes 46-52.
			int num = 0;
			_portSortOrder[GlassTouchBlock.LedOnOffState.Identifier] = num++;
			for (int i = 1; i <= 6; i++)
			{
				_portSortOrder[GlassTouchBlock.GetLedStateIdentifier(i.ToString())] = num++;
			}
			_portSortOrder[GlassTouchBlock.BeepOnce.Identifier] = num++;
			_portSortOrder[GlassTouchBlock.ButtonOnOffIsPressed.Identifier] = num++;
			for (int i = 1; i <= 6; i++)
			{
				_portSortOrder[GlassTouchBlock.GetButtonIsPressedIdentifier(i.ToString())] = num++;
			}
			for (int i = 1; i <= 6; i++)
			{
				_portSortOrder[GlassTouchBlock.GetButtonShortPushIdentifier(i.ToString())] = num++;
			}
			for (int i = 1; i <= 6; i++)
			{
				_portSortOrder[GlassTouchBlock.GetButtonLongPushStartIdentifier(i.ToString())] = num++;
			}
			for (int i = 1; i <= 6; i++)
			{
				_portSortOrder[GlassTouchBlock.GetButtonLongPushStopIdentifier(i.ToString())] = num++;
			}
			for (int i = 1; i <= 6; i++)
			{
				_portSortOrder[GlassTouchBlock.GetButtonDoublePressIdentifier(i.ToString())] = num++;
			}
			// The all-buttons toggle-on port comes before its per-button loop, so it is 39 and
			// button 1's toggle-on is 40.
			_portSortOrder[GlassTouchBlock.ButtonOnOffToggleOn.Identifier] = num++;
			for (int i = 1; i <= 6; i++)
			{
				_portSortOrder[GlassTouchBlock.GetButtonToggleOnIdentifier(i.ToString())] = num++;
			}
			_portSortOrder[GlassTouchBlock.ButtonOnOffToggleOff.Identifier] = num++;
			for (int i = 1; i <= 6; i++)
			{
				_portSortOrder[GlassTouchBlock.GetButtonToggleOffIdentifier(i.ToString())] = num++;
			}
		}
	}
}
