/*
 * Shows the PIR settings of the selected DALI devices: a read-only plug-and-play flag and two
 * editable block times in seconds. Setters hand changes to the UndoRedoManager as
 * ChangeAttributeCommand objects and never touch their own field. The fields are filled by
 * OnInitializeProperties from the device list and refreshed one at a time by
 * OnSystemModelAttributeChanged.
 */
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Interfaces.Dali;
using Sympholight.Commands;
using Sympholight.Commands.Devices;
using Sympholight.Interfaces.Wave3D.Tools;
using SympholightCore.DaliSL;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Sympholight.PropertyEditor.LayoutModel
{
	public class DaliOsmInputPirSelectionObject : DaliFixtureSelectionObject
	{
		private bool? _InpIsPlugAndPlay;
		private int? _PirBlockTimeMin;
		private int? _PirBlockTimeMax;

		[Description("Enable this to activate PlugAndPlay default settings for this input device, all other setting are ignored for this device in the activated PlugAndPlay mode.")]
		[Category("OSRAM PIR")]
		[DisplayName("Plug And Play")]
		public bool? InpIsPlugAndPlay => _InpIsPlugAndPlay;

		[Category("OSRAM PIR")]
		[DisplayName("Min Block Time [s]")]
		[Description("set the minimum block time in seconds after sending motion event (1s to 255s)")]
		public int? PirBlockTimeMin
		{
			get
			{
				return _PirBlockTimeMin;
			}
			set
			{
				// Only a non-null value that differs from the cached one is recorded. For example,
				// with 10 cached, setting 30 records 30, while setting 10 or null records nothing.
				if (!(_PirBlockTimeMin == value))
				{
					IAttributeAccessorBase[] attributeAccessors = GetAttribCollection(DaliOsmInputTypes.AttributePirBlockTimeMin);
					if (value.HasValue)
					{
						UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value.Value, attributeAccessors, Focus, forceValueUpdate: false));
					}
				}
			}
		}

		[Category("OSRAM PIR")]
		[Description("set the maximum block time in seconds after sending motion event (1s to 255s, 0=use default PlugAndPlay time 10 seconds)")]
		[DisplayName("Max Block Time [s]")]
		public int? PirBlockTimeMax
		{
			get
			{
				return _PirBlockTimeMax;
			}
			set
			{
				// Zero is recorded like any other int. The setter checks neither the 1 to 255
				// range nor the value against PirBlockTimeMin.
				if (!(_PirBlockTimeMax == value))
				{
					IAttributeAccessorBase[] attributeAccessors = GetAttribCollection(DaliOsmInputTypes.AttributePirBlockTimeMax);
					if (value.HasValue)
					{
						UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value.Value, attributeAccessors, Focus, forceValueUpdate: false));
					}
				}
			}
		}

		public DaliOsmInputPirSelectionObject(Layout layout, IList<int> itemIndices, bool isGeneric, ICommandManager undoRedoMngr, ExternalDaliManager daliManager, ISceneToolManager sceneToolManager, CommandManager.FocusDelegate focus, LayoutGroup selectedGroup)
			: base(layout, itemIndices, isGeneric, undoRedoMngr, daliManager, sceneToolManager, focus, selectedGroup)
		{
		}

		/// <summary>
		/// Uses the same reference-based dispatch as the other input objects: the first matching
		/// descriptor updates its field via Convert and writes the property name to name. Other
		/// descriptors are ignored.
		/// </summary>
		public override void OnSystemModelAttributeChanged(object sender, IAttributeDescriptorBase attributeDescriptor, object value, ref string name)
		{
			if (attributeDescriptor == DaliOsmInputTypes.AttributeInpIsPlugAndPlay)
			{
				_InpIsPlugAndPlay = Convert.ToBoolean(value);
				name = "InpIsPlugAndPlay";
				return;
			}
			if (attributeDescriptor == DaliOsmInputTypes.AttributePirBlockTimeMin)
			{
				_PirBlockTimeMin = Convert.ToInt32(value);
				name = "PirBlockTimeMin";
				return;
			}
			if (attributeDescriptor == DaliOsmInputTypes.AttributePirBlockTimeMax)
			{
				// Convert.ToInt32 yields 0 for a null value, which this property's description
				// treats as the default time.
				_PirBlockTimeMax = Convert.ToInt32(value);
				name = "PirBlockTimeMax";
			}
		}

		/// <summary>
		/// Refills all three fields from the selected devices through the base helper, overwriting
		/// values set by earlier change events.
		/// </summary>
		public override void OnInitializeProperties(List<ISystemDevice> devices)
		{
			_InpIsPlugAndPlay = AreAllPropertyValueStructsUnique<bool>(devices, DaliOsmInputTypes.AttributeInpIsPlugAndPlay);
			_PirBlockTimeMin = AreAllPropertyValueStructsUnique<int>(devices, DaliOsmInputTypes.AttributePirBlockTimeMin);
			_PirBlockTimeMax = AreAllPropertyValueStructsUnique<int>(devices, DaliOsmInputTypes.AttributePirBlockTimeMax);
		}
	}
}
