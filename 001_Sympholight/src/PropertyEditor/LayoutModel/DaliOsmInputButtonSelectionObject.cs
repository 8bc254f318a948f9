/*
 * Mirrors five button-input settings of the selected DALI devices as nullable property-grid
 * entries under "OSRAM Button". OnInitializeProperties fills every cached field from the device
 * list through the base helper. OnSystemModelAttributeChanged later refreshes one field at a time
 * when an attribute descriptor reports a new value. No property has a setter, so this object only
 * shows device state and never records commands.
 */
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Interfaces.Dali;
using Sympholight.Commands;
using Sympholight.Interfaces.Wave3D.Tools;
using SympholightCore.DaliSL;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Sympholight.PropertyEditor.LayoutModel
{
	public class DaliOsmInputButtonSelectionObject : DaliFixtureSelectionObject
	{
		/// <summary>
		/// These are nullable caches behind the properties. Being private, they change only in the
		/// two override methods below.
		/// </summary>
		private bool? _InpIsPlugAndPlay;
		private bool? _BtnShortPress;
		private bool? _BtnLongPress;
		private bool? _BtnDoublePress;
		private bool? _BtnSwitch;

		[Description("Enable this to activate PlugAndPlay default settings for this input device, all other setting are ignored for this device in the activated PlugAndPlay mode.")]
		[Category("OSRAM Button")]
		[DisplayName("Plug And Play")]
		public bool? InpIsPlugAndPlay => _InpIsPlugAndPlay;

		[DisplayName("Short Press")]
		[Description("Enables the button ShortPress event")]
		[Category("OSRAM Button")]
		public bool? BtnShortPress => _BtnShortPress;

		[DisplayName("Long Press")]
		[Description("Enables the button LongPress event")]
		[Category("OSRAM Button")]
		public bool? BtnLongPress => _BtnLongPress;

		[DisplayName("Double Press")]
		[Category("OSRAM Button")]
		[Description("Enables the button DoublePress event")]
		public bool? BtnDoublePress => _BtnDoublePress;

		[Description("Enables the button switch behavior. Please note: do disable all other button events if you enable this!")]
		[Category("OSRAM Button")]
		[DisplayName("Switch Behavior")]
		public bool? BtnSwitch => _BtnSwitch;

		public DaliOsmInputButtonSelectionObject(Layout layout, IList<int> itemIndices, bool isGeneric, ICommandManager undoRedoMngr, ExternalDaliManager daliManager, ISceneToolManager sceneToolManager, CommandManager.FocusDelegate focus, LayoutGroup selectedGroup)
			: base(layout, itemIndices, isGeneric, undoRedoMngr, daliManager, sceneToolManager, focus, selectedGroup)
		{
		}

		/// <summary>
		/// Compares the descriptor by reference with each DaliOsmInputTypes attribute in turn and
		/// stops at the first match. An unknown descriptor leaves both the fields and name
		/// unchanged. The string written to name is the name of the property the field backs, so
		/// renaming a property means renaming its string here too.
		/// </summary>
		public override void OnSystemModelAttributeChanged(object sender, IAttributeDescriptorBase attributeDescriptor, object value, ref string name)
		{
			if (attributeDescriptor == DaliOsmInputTypes.AttributeInpIsPlugAndPlay)
			{
				// Convert.ToBoolean turns a null value into false and throws FormatException for a
				// string other than True or False.
				_InpIsPlugAndPlay = Convert.ToBoolean(value);
				name = "InpIsPlugAndPlay";
				return;
			}
			if (attributeDescriptor == DaliOsmInputTypes.AttributeBtnShortPress)
			{
				_BtnShortPress = Convert.ToBoolean(value);
				name = "BtnShortPress";
				return;
			}
			if (attributeDescriptor == DaliOsmInputTypes.AttributeBtnLongPress)
			{
				_BtnLongPress = Convert.ToBoolean(value);
				name = "BtnLongPress";
				return;
			}
			if (attributeDescriptor == DaliOsmInputTypes.AttributeBtnDoublePress)
			{
				_BtnDoublePress = Convert.ToBoolean(value);
				name = "BtnDoublePress";
				return;
			}
			if (attributeDescriptor == DaliOsmInputTypes.AttributeBtnSwitch)
			{
				_BtnSwitch = Convert.ToBoolean(value);
				name = "BtnSwitch";
			}
		}

		/// <summary>
		/// Re-reads all five attributes across the given devices, replacing any values left by
		/// earlier change events.
		/// </summary>
		public override void OnInitializeProperties(List<ISystemDevice> devices)
		{
			_InpIsPlugAndPlay = AreAllPropertyValueStructsUnique<bool>(devices, DaliOsmInputTypes.AttributeInpIsPlugAndPlay);
			_BtnShortPress = AreAllPropertyValueStructsUnique<bool>(devices, DaliOsmInputTypes.AttributeBtnShortPress);
			_BtnLongPress = AreAllPropertyValueStructsUnique<bool>(devices, DaliOsmInputTypes.AttributeBtnLongPress);
			_BtnDoublePress = AreAllPropertyValueStructsUnique<bool>(devices, DaliOsmInputTypes.AttributeBtnDoublePress);
			_BtnSwitch = AreAllPropertyValueStructsUnique<bool>(devices, DaliOsmInputTypes.AttributeBtnSwitch);
		}
	}
}
