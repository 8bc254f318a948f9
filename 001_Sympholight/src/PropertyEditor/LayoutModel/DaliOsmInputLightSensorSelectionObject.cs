/*
 * Exposes the light-sensor settings of the selected DALI devices as nullable property-grid
 * entries: five can be edited and two are read-only. Editing never writes the cached field.
 * Instead, the setter records a ChangeAttributeCommand with the UndoRedoManager for that
 * attribute's accessors. The field is rewritten only when OnSystemModelAttributeChanged receives
 * the matching descriptor, or when OnInitializeProperties seeds all fields from the device list.
 * Setters compare new input against those cached values. LsSendTimeMin alone is held as a double,
 * while the other numeric settings are ints.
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
	public class DaliOsmInputLightSensorSelectionObject : DaliFixtureSelectionObject
	{
		private bool? _InpIsPlugAndPlay;
		private int? _LsLuxMin;
		private int? _LsLuxMax;
		private int? _LsDelta;
		private double? _LsSendTimeMin;
		private int? _LsSendTimeMax;
		private bool? _LsHighResolution;

		[Description("Enable this to activate PlugAndPlay default settings for this input device, all other setting are ignored for this device in the activated PlugAndPlay mode.")]
		[DisplayName("Plug And Play")]
		[Category("OSRAM Light Sensor")]
		public bool? InpIsPlugAndPlay => _InpIsPlugAndPlay;

		[DisplayName("Min Sensor Value [lux]")]
		[Description("set the physical minimum light value in [lux] of this light sensor (see sensor documentation)")]
		[Category("OSRAM Light Sensor")]
		public int? LsLuxMin
		{
			get
			{
				return _LsLuxMin;
			}
			set
			{
				// This is a lifted nullable comparison. With 300 cached, setting 300 records
				// nothing and setting 500 records a command. With null cached, any concrete value
				// counts as different and is recorded.
				if (!(_LsLuxMin == value))
				{
					IAttributeAccessorBase[] attributeAccessors = GetAttribCollection(DaliOsmInputTypes.AttributeLsLuxMin);
					// A null value records nothing and leaves the cached field as it was.
					if (value.HasValue)
					{
						UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value.Value, attributeAccessors, Focus, forceValueUpdate: false));
					}
				}
			}
		}

		[DisplayName("Max Sensor Value [lux]")]
		[Description("set the physical maximum light value in [lux] of this light sensor (see sensor documentation)")]
		[Category("OSRAM Light Sensor")]
		public int? LsLuxMax
		{
			get
			{
				return _LsLuxMax;
			}
			set
			{
				if (!(_LsLuxMax == value))
				{
					IAttributeAccessorBase[] attributeAccessors = GetAttribCollection(DaliOsmInputTypes.AttributeLsLuxMax);
					if (value.HasValue)
					{
						UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value.Value, attributeAccessors, Focus, forceValueUpdate: false));
					}
				}
			}
		}

		[Description("set the percentage difference for send a light change event (3% to 24% in steps of 3%)")]
		[Category("OSRAM Light Sensor")]
		[DisplayName("Delta [%]")]
		public int? LsDelta
		{
			get
			{
				return _LsDelta;
			}
			set
			{
				// This setter does no range or step check, so a value such as 5 is recorded as
				// entered.
				if (!(_LsDelta == value))
				{
					IAttributeAccessorBase[] attributeAccessors = GetAttribCollection(DaliOsmInputTypes.AttributeLsDelta);
					if (value.HasValue)
					{
						UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value.Value, attributeAccessors, Focus, forceValueUpdate: false));
					}
				}
			}
		}

		[DisplayName("Min Send Time [s]")]
		[Description("set the minimum send time in seconds before a light value change will send a light change event (0.25s to 15.75s in 250ms steps, 0=disabled)")]
		[Category("OSRAM Light Sensor")]
		public double? LsSendTimeMin
		{
			get
			{
				return _LsSendTimeMin;
			}
			set
			{
				if (!(_LsSendTimeMin == value))
				{
					IAttributeAccessorBase[] attributeAccessors = GetAttribCollection(DaliOsmInputTypes.AttributeLsSendTimeMin);
					if (value.HasValue)
					{
						UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value.Value, attributeAccessors, Focus, forceValueUpdate: false));
					}
				}
			}
		}

		[Category("OSRAM Light Sensor")]
		[DisplayName("Max Send Time [s]")]
		[Description("set the maximum send time in seconds after a light value change will send a light change event (5s to 155s in 5s steps, 0=disabled)")]
		public int? LsSendTimeMax
		{
			get
			{
				return _LsSendTimeMax;
			}
			set
			{
				if (!(_LsSendTimeMax == value))
				{
					IAttributeAccessorBase[] attributeAccessors = GetAttribCollection(DaliOsmInputTypes.AttributeLsSendTimeMax);
					if (value.HasValue)
					{
						UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value.Value, attributeAccessors, Focus, forceValueUpdate: false));
					}
				}
			}
		}

		/// <summary>
		/// There is no setter, so high resolution is shown but cannot be edited through this
		/// object.
		/// </summary>
		[Description("enables the high resolution value reload, but this will send two extra DALI query command and can stress the DALI line bus.")]
		[DisplayName("High Resolution")]
		[Category("OSRAM Light Sensor")]
		public bool? LsHighResolution => _LsHighResolution;

		public DaliOsmInputLightSensorSelectionObject(Layout layout, IList<int> itemIndices, bool isGeneric, ICommandManager undoRedoMngr, ExternalDaliManager daliManager, ISceneToolManager sceneToolManager, CommandManager.FocusDelegate focus, LayoutGroup selectedGroup)
			: base(layout, itemIndices, isGeneric, undoRedoMngr, daliManager, sceneToolManager, focus, selectedGroup)
		{
		}

		/// <summary>
		/// Dispatches on the descriptor by reference, with one branch per cached field. The first
		/// match sets the field, writes its property name to name and returns. An unmatched
		/// descriptor changes nothing.
		/// </summary>
		public override void OnSystemModelAttributeChanged(object sender, IAttributeDescriptorBase attributeDescriptor, object value, ref string name)
		{
			if (attributeDescriptor == DaliOsmInputTypes.AttributeInpIsPlugAndPlay)
			{
				_InpIsPlugAndPlay = Convert.ToBoolean(value);
				name = "InpIsPlugAndPlay";
				return;
			}
			if (attributeDescriptor == DaliOsmInputTypes.AttributeLsLuxMin)
			{
				// Convert.ToInt32 turns null into 0 and rounds a fractional double to the nearest
				// even integer, so 2.5 becomes 2. It throws OverflowException for values outside
				// the int range.
				_LsLuxMin = Convert.ToInt32(value);
				name = "LsLuxMin";
				return;
			}
			if (attributeDescriptor == DaliOsmInputTypes.AttributeLsLuxMax)
			{
				_LsLuxMax = Convert.ToInt32(value);
				name = "LsLuxMax";
				return;
			}
			if (attributeDescriptor == DaliOsmInputTypes.AttributeLsDelta)
			{
				_LsDelta = Convert.ToInt32(value);
				name = "LsDelta";
				return;
			}
			if (attributeDescriptor == DaliOsmInputTypes.AttributeLsSendTimeMin)
			{
				_LsSendTimeMin = Convert.ToDouble(value);
				name = "LsSendTimeMin";
				return;
			}
			if (attributeDescriptor == DaliOsmInputTypes.AttributeLsSendTimeMax)
			{
				_LsSendTimeMax = Convert.ToInt32(value);
				name = "LsSendTimeMax";
				return;
			}
			if (attributeDescriptor == DaliOsmInputTypes.AttributeLsHighResolution)
			{
				_LsHighResolution = Convert.ToBoolean(value);
				name = "LsHighResolution";
			}
		}

		/// <summary>
		/// Seeds all seven fields, reading each attribute with the same value type the change
		/// handler converts to, so both paths agree.
		/// </summary>
		public override void OnInitializeProperties(List<ISystemDevice> devices)
		{
			_InpIsPlugAndPlay = AreAllPropertyValueStructsUnique<bool>(devices, DaliOsmInputTypes.AttributeInpIsPlugAndPlay);
			_LsLuxMin = AreAllPropertyValueStructsUnique<int>(devices, DaliOsmInputTypes.AttributeLsLuxMin);
			_LsLuxMax = AreAllPropertyValueStructsUnique<int>(devices, DaliOsmInputTypes.AttributeLsLuxMax);
			_LsDelta = AreAllPropertyValueStructsUnique<int>(devices, DaliOsmInputTypes.AttributeLsDelta);
			_LsSendTimeMin = AreAllPropertyValueStructsUnique<double>(devices, DaliOsmInputTypes.AttributeLsSendTimeMin);
			_LsSendTimeMax = AreAllPropertyValueStructsUnique<int>(devices, DaliOsmInputTypes.AttributeLsSendTimeMax);
			_LsHighResolution = AreAllPropertyValueStructsUnique<bool>(devices, DaliOsmInputTypes.AttributeLsHighResolution);
		}
	}
}
