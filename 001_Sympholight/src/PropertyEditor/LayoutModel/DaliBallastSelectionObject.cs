/*
 * Backs the property grid's "DALI Ballast" category for a selection of layout fixtures. Each
 * property getter returns a cached nullable field. Each setter records a ChangeAttributeCommand
 * against the attribute accessors for the selection, through UndoRedoManager.
 * OnInitializeProperties fills every cache from the selected devices.
 * OnSystemModelAttributeChanged then refreshes one cache when a model attribute changes. Apart
 * from ColorType, the setters never write their own field, so a getter keeps its old value until
 * one of those two methods assigns it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;
using Torverex.Devices.Interfaces.Dali;
using Sympholight.Commands;
using Sympholight.Commands.Devices;
using Sympholight.PropertyEditor.ValueEditors.DefaultEditors;
using Sympholight.Interfaces.Wave3D.Tools;
using SympholightCore.DaliSL;

namespace Sympholight.PropertyEditor.LayoutModel
{
	/// <summary>
	/// Adds ballast settings (fades, levels, power figures, dimming curve, colour type, colour
	/// temperature range) on top of the fixture selection behaviour inherited from
	/// DaliFixtureSelectionObject.
	/// </summary>
	public class DaliBallastSelectionObject : DaliFixtureSelectionObject
	{
		/// <summary>
		/// Readonly, and the constructor below assigns false, so within this class it stays false
		/// for the object's lifetime.
		/// </summary>
		public readonly bool IsDt06DimmingCurveSupported;

		public readonly bool IsDt08ColorSupported;

		/// <summary>
		/// Cached values shown by the getters. A null cache means the grid shows no value, and
		/// every cache is nullable for that reason.
		/// </summary>
		private DaliBallastFadeRate? fadeRate;

		private DaliBallastFadeTime? fadeTime;

		private double? minLevel;

		private double? maxLevel;

		private double? systemFailureLevel;

		private double? powerOnLevel;

		private double? electricPowerLightOff;

		private double? electricPowerMin;

		private double? electricPowerMax;

		private DaliBallastDimmingCurveType? dimmingCurve;

		private DaliBallastColor? colorType;

		private uint? temperatureMin;

		private uint? temperatureMax;

		[Editor(typeof(ExtendedEnumTypePropertyEditor<DaliBallastFadeTime>), typeof(ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor))]
		[DisplayName("Fade Time")]
		[Category("DALI Ballast")]
		[Description("The default fade time.")]
		public DaliBallastFadeTime? FadeTime
		{
			get
			{
				return fadeTime;
			}
			set
			{
				// Nullable enum equality is lifted: two nulls compare equal, and null never equals
				// a value. Clearing an already empty field therefore records nothing.
				DaliBallastFadeTime? daliBallastFadeTimeType = fadeTime;
				DaliBallastFadeTime? daliBallastFadeTimeType2 = value;
				bool flag = daliBallastFadeTimeType == daliBallastFadeTimeType2;
				if (!flag)
				{
					// The field is not updated here; the getter keeps returning the old fade time
					// until OnSystemModelAttributeChanged assigns it.
					UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, GetAttribCollection(DaliBallastType.AttributeFadeTime), Focus, 0 != 0));
				}
			}
		}

		[Editor(typeof(ExtendedEnumTypePropertyEditor<DaliBallastFadeRate>), typeof(ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor))]
		[DisplayName("Fade Rate")]
		[Category("DALI Ballast")]
		[Description("The number of steps in the fade run per second.")]
		public DaliBallastFadeRate? FadeRate
		{
			get
			{
				return fadeRate;
			}
			set
			{
				DaliBallastFadeRate? daliBallastFadeRateType = fadeRate;
				DaliBallastFadeRate? daliBallastFadeRateType2 = value;
				bool flag = daliBallastFadeRateType == daliBallastFadeRateType2;
				if (!flag)
				{
					// A null value is passed through to the command as is. Unlike the power and
					// temperature setters, a null is not ignored here.
					UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, GetAttribCollection(DaliBallastType.AttributeFadeRate), Focus, 0 != 0));
				}
			}
		}

		[DisplayName("Min Level [%]")]
		[Category("DALI Ballast")]
		[Description("Minimum intensity that can be dimmed to (0.1% to 100%).")]
		public double? MinLevel
		{
			get
			{
				return minLevel;
			}
			set
			{
				double? num = minLevel;
				double? num2 = value;
				// Written out as a lifted comparison: values and HasValue must both match. For
				// example, old null and new 0 give 0 == 0 but HasValue false vs true, so the
				// change is still recorded.
				bool flag = num.GetValueOrDefault() == num2.GetValueOrDefault() && num.HasValue == num2.HasValue;
				if (!flag)
				{
					// Records the value unclamped; only MaxLevel clamps to its descriptor range.
					UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, GetAttribCollection(DaliBallastType.AttributeMinLevel), Focus, 0 != 0));
				}
			}
		}

		[DisplayName("Max Level [%]")]
		[Category("DALI Ballast")]
		[Description("Maximum value that can be dimmed to (0.1% to 100%).")]
		public double? MaxLevel
		{
			get
			{
				return maxLevel;
			}
			set
			{
				double? num = maxLevel;
				double? num2 = value;
				bool flag = num.GetValueOrDefault() == num2.GetValueOrDefault() && num.HasValue == num2.HasValue;
				if (!flag)
				{
					// The accessors are fetched before clamping; they depend only on the
					// descriptor, so their order with the clamp does not matter.
					IAttributeAccessorBase[] attribCollection = GetAttribCollection(DaliBallastType.AttributeMaxLevel);
					DoubleAttributeDescriptor attributeMaxLevel = DaliBallastType.AttributeMaxLevel;
					num2 = value;
					// The local named maxValue first holds the descriptor's lower bound, then its
					// upper bound. With bounds lo..hi, a value below lo becomes lo, a value above
					// hi becomes hi, and values in range are unchanged.
					double maxValue = attributeMaxLevel.MinValue;
					// The HasValue test lets null skip both clamps, so a null is recorded
					// unchanged.
					if (num2.GetValueOrDefault() < maxValue && num2.HasValue)
					{
						value = DaliBallastType.AttributeMaxLevel.MinValue;
					}
					else
					{
						num2 = value;
						maxValue = attributeMaxLevel.MaxValue;
						if (num2.GetValueOrDefault() > maxValue && num2.HasValue)
						{
							value = DaliBallastType.AttributeMaxLevel.MaxValue;
						}
					}
					// The possibly clamped value is recorded. The cached maxLevel is left
					// untouched, so the grid shows the clamped value only after the model reports
					// the change back.
					UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, attribCollection, Focus, 0 != 0));
				}
			}
		}

		[DisplayName("System Failure Level [%]")]
		[Category("DALI Ballast")]
		[Description("Intensity level in case of a system error (emergency light setting) (-1% as MASK, 0% to 100%).")]
		public double? SystemFailureLevel
		{
			get
			{
				return systemFailureLevel;
			}
			set
			{
				double? num = systemFailureLevel;
				double? num2 = value;
				bool flag = num.GetValueOrDefault() == num2.GetValueOrDefault() && num.HasValue == num2.HasValue;
				if (!flag)
				{
					// Recorded without any range check; the bounds stated in the description are
					// not enforced by this setter.
					UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, GetAttribCollection(DaliBallastType.AttributeSystemFailureLevel), Focus, 0 != 0));
				}
			}
		}

		[Category("DALI Ballast")]
		[Description("Intensity level when lamp is switched on (-1% as MASK, 0% to 100%).")]
		[DisplayName("Power On Level [%]")]
		public double? PowerOnLevel
		{
			get
			{
				return powerOnLevel;
			}
			set
			{
				double? num = powerOnLevel;
				double? num2 = value;
				bool flag = num.GetValueOrDefault() == num2.GetValueOrDefault() && num.HasValue == num2.HasValue;
				if (!flag)
				{
					UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, GetAttribCollection(DaliBallastType.AttributePowerOnLevel), Focus, 0 != 0));
				}
			}
		}

		[Description("Electric power consumption on 0% light level or ligth off in Watt. We use this for aproximate the light value depending power consumption.")]
		[Category("DALI Ballast")]
		[DisplayName("Power Light Off [Watt]")]
		public double? ElectricPowerLightOff
		{
			get
			{
				return electricPowerLightOff;
			}
			set
			{
				double? num = electricPowerLightOff;
				double? num2 = value;
				// The condition is the inverse of the one in the level setters, so the body runs
				// only when old and new values differ.
				bool flag = !(num.GetValueOrDefault() == num2.GetValueOrDefault() && num.HasValue == num2.HasValue);
				if (flag)
				{
					IAttributeAccessorBase[] attribCollection = GetAttribCollection(DaliBallastType.AttributeElectricPowerLightOff);
					// A null input is dropped without recording anything, so the grid cannot clear
					// this attribute through this setter.
					bool flag2 = value.HasValue;
					if (flag2)
					{
						// Only a concrete double is recorded, never null.
						UndoRedoManager.RecordCommand(new ChangeAttributeCommand((double)value.Value, attribCollection, Focus, 0 != 0));
					}
				}
			}
		}

		[Category("DALI Ballast")]
		[DisplayName("Power Min Level [Watt]")]
		[Description("Electric minimum power consumption on Min Light Level in Watt. We use this for aproximate the light value depending power consumption.")]
		public double? ElectricPowerMin
		{
			get
			{
				return electricPowerMin;
			}
			set
			{
				double? num = electricPowerMin;
				double? num2 = value;
				bool flag = !(num.GetValueOrDefault() == num2.GetValueOrDefault() && num.HasValue == num2.HasValue);
				if (flag)
				{
					IAttributeAccessorBase[] attribCollection = GetAttribCollection(DaliBallastType.AttributeElectricPowerMin);
					bool flag2 = value.HasValue;
					if (flag2)
					{
						// Same rule as ElectricPowerLightOff: null input records nothing, and a
						// concrete value is recorded as a double.
						UndoRedoManager.RecordCommand(new ChangeAttributeCommand((double)value.Value, attribCollection, Focus, 0 != 0));
					}
				}
			}
		}

		[Category("DALI Ballast")]
		[DisplayName("Power Max Level [Watt]")]
		[Description("Electric minimum power consumption on Max Light Level in Watt. We use this for aproximate the light value depending power consumption.")]
		public double? ElectricPowerMax
		{
			get
			{
				return electricPowerMax;
			}
			set
			{
				double? num = electricPowerMax;
				double? num2 = value;
				bool flag = !(num.GetValueOrDefault() == num2.GetValueOrDefault() && num.HasValue == num2.HasValue);
				if (flag)
				{
					IAttributeAccessorBase[] attribCollection = GetAttribCollection(DaliBallastType.AttributeElectricPowerMax);
					bool flag2 = value.HasValue;
					if (flag2)
					{
						// No ordering between min, light-off and max power is checked; each power
						// value is recorded on its own.
						UndoRedoManager.RecordCommand(new ChangeAttributeCommand((double)value.Value, attribCollection, Focus, 0 != 0));
					}
				}
			}
		}

		[Category("DALI Ballast")]
		[Description("Define the dimming curve of the ballast. For a linear dimming curve the ballast has to support DALI Device Type 6.")]
		[DisplayName("Dimming Curve")]
		[Editor(typeof(ExtendedEnumTypePropertyEditor<DaliBallastDimmingCurveType>), typeof(ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor))]
		public DaliBallastDimmingCurveType? DimmingCurve
		{
			get
			{
				return dimmingCurve;
			}
			set
			{
				DaliBallastDimmingCurveType? daliBallastDimmingCurveType = dimmingCurve;
				DaliBallastDimmingCurveType? daliBallastDimmingCurveType2 = value;
				bool flag = daliBallastDimmingCurveType == daliBallastDimmingCurveType2;
				if (!flag)
				{
					// No check against IsDt06DimmingCurveSupported is made before recording the
					// curve.
					UndoRedoManager.RecordCommand(new ChangeAttributeCommand(value, GetAttribCollection(DaliBallastType.AttributeDimmingCurve), Focus, 0 != 0));
				}
			}
		}

		[Description("Define the ouput type of the ballast. The ballast has to support DALI Device Type 8 for other settings than intensity.")]
		[Editor(typeof(ExtendedEnumTypePropertyEditor<DaliBallastColor>), typeof(ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor))]
		[DisplayName("Color Type")]
		[Category("DALI Ballast")]
		public DaliBallastColor? ColorType
		{
			get
			{
				return colorType;
			}
			set
			{
				DaliBallastColor? daliBallastColor = colorType;
				DaliBallastColor? daliBallastColor2 = value;
				bool flag = daliBallastColor == daliBallastColor2;
				if (!flag)
				{
					// Only this setter writes its cache before recording. A null input becomes
					// default(DaliBallastColor), so the cache and the recorded value are never
					// null after a change.
					IAttributeAccessorBase[] attribCollection = GetAttribCollection(DaliBallastType.AttributeColorType);
					DaliBallastColor color = value.HasValue ? value.Value : default(DaliBallastColor);
					// Because the field already holds the new colour, a second assignment of the
					// same colour is seen as unchanged and records nothing.
					colorType = color;
					UndoRedoManager.RecordCommand(new ChangeAttributeCommand(color, attribCollection, Focus, 0 != 0));
				}
			}
		}

		[Description("Set the minimal light temperature in Kelvin (2000K to 20000K).")]
		[Category("DALI Ballast")]
		[DisplayName("Color Temperature Min [Kelvin]")]
		public uint? TemperatureMin
		{
			get
			{
				return temperatureMin;
			}
			set
			{
				uint? num = temperatureMin;
				uint? num2 = value;
				bool flag = num.GetValueOrDefault() == num2.GetValueOrDefault() && num.HasValue == num2.HasValue;
				if (!flag)
				{
					// The uint is cast to int when recorded, which matches OnInitializeProperties
					// reading this attribute as int. A null input records nothing.
					IAttributeAccessorBase[] attribCollection = GetAttribCollection(DaliBallastType.AttributeColorTemperatureMin);
					bool flag2 = value.HasValue;
					if (flag2)
					{
						// No check that the minimum stays at or below TemperatureMax is made here.
						UndoRedoManager.RecordCommand(new ChangeAttributeCommand((int)value.Value, attribCollection, Focus, 0 != 0));
					}
				}
			}
		}

		[DisplayName("Color Temperature Max [Kelvin]")]
		[Category("DALI Ballast")]
		[Description("Set the maximum light temperature in Kelvin (2000K to 20000K)")]
		public uint? TemperatureMax
		{
			get
			{
				return temperatureMax;
			}
			set
			{
				uint? num = temperatureMax;
				uint? num2 = value;
				bool flag = num.GetValueOrDefault() == num2.GetValueOrDefault() && num.HasValue == num2.HasValue;
				if (!flag)
				{
					IAttributeAccessorBase[] attribCollection = GetAttribCollection(DaliBallastType.AttributeColorTemperatureMax);
					bool flag2 = value.HasValue;
					if (flag2)
					{
						// Same pattern as TemperatureMin: the value is cast to int, and null is
						// ignored.
						UndoRedoManager.RecordCommand(new ChangeAttributeCommand((int)value.Value, attribCollection, Focus, 0 != 0));
					}
				}
			}
		}

		/// <summary>
		/// Passes every argument to DaliFixtureSelectionObject. The ballast caches stay null until
		/// OnInitializeProperties runs.
		/// </summary>
		public DaliBallastSelectionObject(Layout layout, IList<int> itemIndices, bool isGeneric, ICommandManager undoRedoMngr, ExternalDaliManager daliManager, ISceneToolManager sceneToolManager, CommandManager.FocusDelegate focus, LayoutGroup selectedGroup)
			: base(layout, itemIndices, isGeneric, undoRedoMngr, daliManager, sceneToolManager, focus, selectedGroup)
		{
			IsDt06DimmingCurveSupported = false;
			IsDt08ColorSupported = false;
		}

		/// <summary>
		/// Refreshes every cache from the selected devices. Each call hands a device list and a
		/// descriptor to AreAllPropertyValueStructsUnique and stores its nullable result directly.
		/// A null result leaves the grid cell empty.
		/// </summary>
		public override void OnInitializeProperties(List<Torverex.Devices.Contracts.Internal.Configuration.ISystemDevice> devices)
		{
			fadeRate = AreAllPropertyValueStructsUnique<DaliBallastFadeRate>(devices, DaliBallastType.AttributeFadeRate);
			fadeTime = AreAllPropertyValueStructsUnique<DaliBallastFadeTime>(devices, DaliBallastType.AttributeFadeTime);
			minLevel = AreAllPropertyValueStructsUnique<double>(devices, DaliBallastType.AttributeMinLevel);
			maxLevel = AreAllPropertyValueStructsUnique<double>(devices, DaliBallastType.AttributeMaxLevel);
			systemFailureLevel = AreAllPropertyValueStructsUnique<double>(devices, DaliBallastType.AttributeSystemFailureLevel);
			powerOnLevel = AreAllPropertyValueStructsUnique<double>(devices, DaliBallastType.AttributePowerOnLevel);
			dimmingCurve = AreAllPropertyValueStructsUnique<DaliBallastDimmingCurveType>(devices, DaliBallastType.AttributeDimmingCurve);
			electricPowerLightOff = AreAllPropertyValueStructsUnique<double>(devices, DaliBallastType.AttributeElectricPowerLightOff);
			electricPowerMin = AreAllPropertyValueStructsUnique<double>(devices, DaliBallastType.AttributeElectricPowerMin);
			electricPowerMax = AreAllPropertyValueStructsUnique<double>(devices, DaliBallastType.AttributeElectricPowerMax);
			colorType = AreAllPropertyValueStructsUnique<DaliBallastColor>(devices, DaliBallastType.AttributeColorType);
			// Colour temperatures are read as int and converted to the uint caches. The null case
			// is kept explicitly, because the cast applies only when a value is present.
			int? num = AreAllPropertyValueStructsUnique<int>(devices, DaliBallastType.AttributeColorTemperatureMin);
			// Reset first, so that a null result clears any value left from an earlier
			// initialisation.
			temperatureMin = null;
			if (!(num == null))
			{
				temperatureMin = (uint)num.Value;
			}
			// The same local is reused for the maximum, following the same null-then-convert
			// steps.
			num = AreAllPropertyValueStructsUnique<int>(devices, DaliBallastType.AttributeColorTemperatureMax);
			temperatureMax = null;
			if (!(num == null))
			{
				temperatureMax = (uint)num.Value;
			}
		}

		/// <summary>
		/// Maps a changed model attribute to its cache by reference comparison with the
		/// DaliBallastType descriptors, tested in a fixed chain. The first match assigns the field
		/// and sets name to a readable label for the caller. An unmatched descriptor changes no
		/// field and leaves name as passed in.
		/// </summary>
		public override void OnSystemModelAttributeChanged(object sender, Torverex.Devices.Contracts.Internal.Configuration.Descriptors.IAttributeDescriptorBase attributeDescriptor, object value, ref string name)
		{
			bool flag = attributeDescriptor == DaliBallastType.AttributeFadeTime;
			if (flag)
			{
				// An unboxing cast: value must be a boxed DaliBallastFadeTime, otherwise an
				// InvalidCastException is thrown. The same holds for the other direct casts below.
				fadeTime = (DaliBallastFadeTime)value;
				name = "Fade Time";
			}
			else
			{
				bool flag2 = attributeDescriptor == DaliBallastType.AttributeFadeRate;
				if (flag2)
				{
					fadeRate = (DaliBallastFadeRate)value;
					name = "Fade Rate";
				}
				else
				{
					bool flag3 = attributeDescriptor == DaliBallastType.AttributeMinLevel;
					if (flag3)
					{
						// The double casts require a boxed double; for example, a boxed int would
						// throw rather than convert.
						minLevel = (double)value;
						name = "Minimum Level";
					}
					else
					{
						bool flag4 = attributeDescriptor == DaliBallastType.AttributeMaxLevel;
						if (flag4)
						{
							maxLevel = (double)value;
							name = "Maximum Level";
						}
						else
						{
							bool flag5 = attributeDescriptor == DaliBallastType.AttributeSystemFailureLevel;
							if (flag5)
							{
								systemFailureLevel = (double)value;
								name = "System Failure Level";
							}
							else
							{
								bool flag6 = attributeDescriptor == DaliBallastType.AttributePowerOnLevel;
								if (flag6)
								{
									powerOnLevel = (double)value;
									name = "Power On Level";
								}
								else
								{
									bool flag7 = attributeDescriptor == DaliBallastType.AttributeElectricPowerLightOff;
									if (flag7)
									{
										electricPowerLightOff = (double)value;
										name = "Electric Power Light Off";
									}
									else
									{
										bool flag8 = attributeDescriptor == DaliBallastType.AttributeElectricPowerMin;
										if (flag8)
										{
											electricPowerMin = (double)value;
											name = "Electric Min Power";
										}
										else
										{
											bool flag9 = attributeDescriptor == DaliBallastType.AttributeElectricPowerMax;
											if (flag9)
											{
												electricPowerMax = (double)value;
												name = "Electric Power Max";
											}
											else
											{
												bool flag10 = attributeDescriptor == DaliBallastType.AttributeDimmingCurve;
												if (flag10)
												{
													dimmingCurve = (DaliBallastDimmingCurveType)value;
													name = "Dimming Curve";
												}
												else
												{
													bool flag11 = attributeDescriptor == DaliBallastType.AttributeColorType;
													if (flag11)
													{
														// This assigns the same field that the ColorType
														// setter already wrote, so the echo of a grid edit
														// leaves it consistent.
														colorType = (DaliBallastColor)value;
														name = "Color Type";
													}
													else
													{
														bool flag12 = attributeDescriptor == DaliBallastType.AttributeColorTemperatureMax;
														if (flag12)
														{
															// Convert.ToUInt32 is used instead of a cast because
															// the temperatures are recorded as int. It accepts
															// any convertible numeric box, and throws
															// OverflowException for negative values.
															temperatureMax = Convert.ToUInt32(value);
															name = "Color Temperature Max";
														}
														else
														{
															// Minimum is tested after maximum. Since each
															// descriptor matches at most one branch, this order
															// does not change the outcome.
															bool flag13 = attributeDescriptor == DaliBallastType.AttributeColorTemperatureMin;
															if (flag13)
															{
																temperatureMin = Convert.ToUInt32(value);
																name = "Color Temperature Min";
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}
}
