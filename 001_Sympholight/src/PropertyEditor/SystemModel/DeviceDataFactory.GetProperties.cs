/*
 * Builds the ordered list of property accessors for whatever object is selected in the editor,
 * which may be a system device, a managed device, a live device or a fixture selection. The object
 * is first resolved to a managed device, and that device's own system device yields the main
 * accessors. When there is no such device, the code falls back to accessors built over a live
 * device's configuration. A fixture selection gets more: group accessors are put in front,
 * accessors for at most one DALI selection type are appended, then position and rotation accessors
 * chosen by selection size and layout dimensions, and last the selection's own accessors. The
 * returned list is never null.
 */
namespace Sympholight.PropertyEditor.SystemModel
{
   using System.Collections.Generic;
   using System.ComponentModel;
   using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
   using Torverex.Devices.Configuration;
   using Torverex.Devices.Contracts.Internal.Configuration;
   using Torverex.Devices.Contracts.Internal.DeviceManagement;
   using Torverex.Devices.Interfaces.Dali;
   using log4net;
   using Sympholight.PropertyEditor.LayoutModel;
   using Sympholight.PropertyEditor.SystemModel.DataAccessors;

   /// <summary>
   /// data factory for the device properties
   /// </summary>
   public partial class DeviceDataFactory : SpecificTypeDataFactory
   {
      /// <summary>
      /// Returns the accessors for value. The options argument is only passed on to the group
      /// factory and is not read anywhere else here. The device lookup through _deviceMan runs
      /// before any fixture handling. Because of that, the device or configuration accessors sit
      /// after any group accessors and before every accessor that the fixture branch appends.
      /// </summary>
      public override IList<IPropertyDataAccessor> GetProperties(
         object value,
         DataFactoryOptions options)
      {
         // Only an instance of the concrete SystemDevice class gives a non-null value here, even
         // though the variable is typed as the interface. The value may later be replaced by the
         // single device of a fixture selection, and again by the managed device's own
         // SystemDevice in the condition further down.
         ISystemDevice systemDevice = value as SystemDevice;
         // Value may already be a managed device. This cast result survives only when no system
         // device is found. When a system device is found, the lookup through _deviceMan below
         // overwrites it, whatever the cast produced.
         IManagedDevice managedDevice = value as IManagedDevice;
         // Used only as the last fallback. It applies when no managed device with a system device
         // was found and no managed device with a live device was found either.
         ILiveDevice liveDevice = value as ILiveDevice;

         // A fixture selection plays two roles. It can supply the one device whose accessors are
         // shown, and it also owns the group, DALI, layout and selection accessors added later.
         // Every later fixture block is guarded by this cast being non-null.
         FixtureSelectionObject fixtureSelectionObject = value as FixtureSelectionObject;
         if (fixtureSelectionObject != null)
         {
            var systemDevices = fixtureSelectionObject.GetSelectedDevices();
            // A device is taken from the selection only when it resolves to exactly one device and
            // exactly one item is selected. For example, two selected items of which only one maps
            // to a device give no device accessors, only the fixture ones further down. A null
            // device list is handled like an empty one, and no device is picked.
            if (systemDevices != null &&
                systemDevices.Count == 1 &&
                fixtureSelectionObject.GetSelectedItems().Count == 1)
            {
               // This overrides whatever the cast of value produced, so the single selected device
               // is the one that drives the managed-device lookup.
               systemDevice = systemDevices[0];
            }
         }

         // Stays null until one of the three branches below fills it. If the chosen builder
         // returns null, or no branch applies at all, the empty-list guard further down replaces
         // it.
         List<IPropertyDataAccessor> properties = null;
         if (systemDevice != null)
         {
            // Whenever a system device is known, the managed device is looked up from it. Any
            // managed device obtained by casting value is discarded, even a non-null one.
            managedDevice = _deviceMan.GetManagedDevice(systemDevice);
         }

         // The assignment inside the condition replaces systemDevice with the managed device's own
         // SystemDevice, so AddProperties works with that object rather than the one found
         // earlier. If the managed device reports a null SystemDevice, control falls through to
         // the live-device branches, even though a system device was found before.
         if (managedDevice != null &&
             (systemDevice = managedDevice.SystemDevice) != null)
         {
            // Value is passed unchanged. AddProperties therefore receives the original object,
            // which may be the fixture selection, and not only the resolved device pair.
            properties = this.AddProperties(managedDevice, systemDevice, value);
         }
         else if (null != managedDevice?.LiveDevice)
         {
            // The as cast yields null when the live device's configuration is not of the
            // Torverex.Base.Devices.DeviceConfiguration type. If the accessor builder returns
            // null, the empty-list guard below still makes properties usable.
            properties = this.GetDeviceConfigurationPropertyAccessors(managedDevice.LiveDevice.DeviceConfiguration as Torverex.Base.Devices.DeviceConfiguration);
         }
         else if (liveDevice != null)
         {
            // Reached only when value itself is a live device and no managed device with a system
            // device or a live device was found. The same configuration cast and the same accessor
            // builder are used as in the branch above.
            properties = this.GetDeviceConfigurationPropertyAccessors(liveDevice.DeviceConfiguration as Torverex.Base.Devices.DeviceConfiguration);
         }

         // Guarantees a list for the fixture code below, which calls InsertRange and Add on it
         // without null checks. It also means the caller gets an empty list rather than null when
         // nothing matched, for example when value is of an unrelated type.
         if (properties == null)
         {
            properties = new List<IPropertyDataAccessor>();
         }

         // Everything from here to the end of this block applies only to fixture selections. The
         // code prepends to the device accessors built above or appends after them, and never
         // removes any.
         if (null != fixtureSelectionObject)
         {
            // Group accessors are added only when the selection has a SelectedGroup. Otherwise the
            // list starts directly with the device or configuration accessors.
            if (null != fixtureSelectionObject.SelectedGroup)
            {
               // A new GroupDataFactory is created on every call. It shares this factory's
               // _commandManager and is given the same options that were passed in, so group
               // accessors are built under the same options.
               var groupProps =
                  new GroupDataFactory(_commandManager, A.RibbonTabSwitcher.FocusSetup).GetProperties(
                     fixtureSelectionObject.SelectedGroup,
                     options);
               if (null != groupProps)
               {
                  // Inserting at index 0 places all group accessors, in their own order, before
                  // the device accessors. For example, group accessors g1 and g2 with device
                  // accessor d1 give g1, g2, d1, and anything appended later follows d1.
                  properties.InsertRange(0, groupProps);
               }
            }

            //add the static stuff for certain kinds of devices
            DaliBallastSelectionObject daliBallastSelection = fixtureSelectionObject as DaliBallastSelectionObject;
            // The selection is tested against one DALI selection type after another in a nested
            // else chain. Only the first type the object casts to is considered. If its
            // SelectedUniqueDeviceType does not equal the expected constant, nothing is added for
            // it and the later types are not tried. An object matching none of the types adds no
            // type-specific accessors but still gets the layout accessors below.
            if (daliBallastSelection != null)
            {
               //the places where selected systemdevice is daliballast
               if (daliBallastSelection.SelectedUniqueDeviceType == DaliBallastType.DaliBallast)
               {
                  // Descriptors come from the selection type, not from the instance. Each accessor
                  // pairs the selection object with the descriptor that Find returns for a
                  // property name. Find with false matches names case-sensitively and returns null
                  // when no property of that name exists on the type.
                  var typeProps = TypeDescriptor.GetProperties(typeof(DaliBallastSelectionObject));
                  //static dali ballast references and props

                  //dali ballast string values
                  properties.Add(new RoundingPropertyDataAccessor(daliBallastSelection,
                                                                  typeProps.Find(
                                                                     GeneratedStrings
                                                                        .daliBallastCounterPropertyName,
                                                                     false)));
                  properties.Add(new RoundingPropertyDataAccessor(daliBallastSelection,
                                                                  typeProps.Find(
                                                                     GeneratedStrings
                                                                        .daliBallastMeasuredPropertyName,
                                                                     false)));

                  properties.Add(new RoundingPropertyDataAccessor(daliBallastSelection,
                                                                  typeProps.Find(
                                                                     GeneratedStrings
                                                                        .DaliBallastRuntimePropertyName,
                                                                     false)));
                  properties.Add(new RoundingPropertyDataAccessor(daliBallastSelection,
                                                                  typeProps.Find(
                                                                     GeneratedStrings
                                                                        .DaliBallastPowerOnPropertyName,
                                                                     false)));
                  properties.Add(new RoundingPropertyDataAccessor(daliBallastSelection,
                                                                  typeProps.Find(
                                                                     GeneratedStrings
                                                                        .DaliIntensityMaximumPropertyName,
                                                                     false)));
                  properties.Add(new RoundingPropertyDataAccessor(daliBallastSelection,
                                                                  typeProps.Find(
                                                                     GeneratedStrings
                                                                        .DaliMinimumLevelPropertyName,
                                                                     false)));
                  properties.Add(new RoundingPropertyDataAccessor(daliBallastSelection,
                                                                  typeProps.Find(
                                                                     GeneratedStrings
                                                                        .DaliTotalRuntimePropertyName,
                                                                     false)));
                  properties.Add(new RoundingPropertyDataAccessor(daliBallastSelection,
                                                                  typeProps.Find(
                                                                     GeneratedStrings
                                                                        .DaliBallastTLockoutPropertyName,
                                                                     false)));
                  properties.Add(new RoundingPropertyDataAccessor(daliBallastSelection,
                                                                  typeProps.Find(
                                                                     GeneratedStrings
                                                                        .daliBallastResetPropertyName,
                                                                     false)));
                  // Unlike the other ballast accessors, this one is given a flag. The flag is true
                  // when IsDt06DimmingCurveSupported is false and false when it is true. The DT08
                  // accessor that follows uses the same pattern with IsDt08ColorSupported.
                  properties.Add(new GenericDeviceDataAccessor(daliBallastSelection,
                                                               typeProps.Find(
                                                                  GeneratedStrings
                                                                     .daliBallastDt06PropertyName, false),
                                                               daliBallastSelection.IsDt06DimmingCurveSupported ==
                                                               false));
                  properties.Add(new GenericDeviceDataAccessor(daliBallastSelection,
                                                               typeProps.Find(
                                                                  GeneratedStrings
                                                                     .daliBallastDt08PropertyName, false),
                                                               daliBallastSelection.IsDt08ColorSupported ==
                                                               false));
                  //only for the color-based ballasts
                  var colorType = daliBallastSelection.ColorType;
                  // The minimum and maximum Tc accessors are added only for the RGBW, RGBWA and Tc
                  // colour types. A ballast selection with any other ColorType ends its list with
                  // the DT08 accessor.
                  if (colorType == DaliBallastColor.ColorRGBW ||
                      colorType == DaliBallastColor.ColorRGBWA ||
                      colorType == DaliBallastColor.ColorTc)
                  {
                     properties.Add(new RoundingPropertyDataAccessor(daliBallastSelection,
                                                                     typeProps.Find(
                                                                        GeneratedStrings
                                                                           .daliBallastMinTcPropertyName,
                                                                        false)));
                     properties.Add(new RoundingPropertyDataAccessor(daliBallastSelection,
                                                                     typeProps.Find(
                                                                        GeneratedStrings
                                                                           .daliBallastMaxTcPropertyName,
                                                                        false)));
                  }

                  // Runs after all ballast accessors have been appended. It receives the attribute
                  // collection that the selection returns for DaliBallastType.AttributeColorType.
                  // Nothing it produces is added to properties here.
                  this.AddAttributeDescriptors(
                     daliBallastSelection.GetAttribCollection(DaliBallastType.AttributeColorType));
               }
            }
            else
            {
               // Reached only when the selection is not a ballast selection. From here the
               // remaining input selection types are tried in turn, each only when every earlier
               // cast has failed.
               var daliPushButtonSelection = fixtureSelectionObject as DaliOsmInputButtonSelectionObject;
               if (daliPushButtonSelection != null)
               {
                  // A button selection with any other unique device type gets no button accessors
                  // and no attribute descriptor call.
                  if (daliPushButtonSelection.SelectedUniqueDeviceType == DaliOsmInputTypes.DaliButton)
                  {
                     var typeProps = TypeDescriptor.GetProperties(typeof(DaliOsmInputButtonSelectionObject));
                     properties.Add(new RoundingPropertyDataAccessor(daliPushButtonSelection,
                                                                     typeProps.Find(
                                                                        GeneratedStrings.InpTypePropertyName,
                                                                        false)));
                     // The type accessor above is always added for a matching button selection.
                     // Button number, pair, event and mode are added only when InpIsPlugAndPlay
                     // equals true, so a non-plug-and-play button contributes one accessor and a
                     // plug-and-play button five.
                     if (daliPushButtonSelection.InpIsPlugAndPlay == true)
                     {
                        properties.Add(new RoundingPropertyDataAccessor(daliPushButtonSelection,
                                                                        typeProps.Find(
                                                                           GeneratedStrings
                                                                              .InpButtonNumberPropertyName,
                                                                           false)));
                        properties.Add(new RoundingPropertyDataAccessor(daliPushButtonSelection,
                                                                        typeProps.Find(
                                                                           GeneratedStrings
                                                                              .InpButtonPairPropertyName,
                                                                           false)));
                        properties.Add(new RoundingPropertyDataAccessor(daliPushButtonSelection,
                                                                        typeProps.Find(
                                                                           GeneratedStrings
                                                                              .InpButtonEventPropertyName,
                                                                           false)));
                        properties.Add(new RoundingPropertyDataAccessor(daliPushButtonSelection,
                                                                        typeProps.Find(
                                                                           GeneratedStrings
                                                                              .InpButtonModePropertyName,
                                                                           false)));
                     }

                     // Called whether or not the plug-and-play accessors were added. It receives
                     // the collection for AttributeInpIsPlugAndPlay, the same key used by the PIR
                     // and light sensor branches below.
                     this.AddAttributeDescriptors(
                        daliPushButtonSelection.GetAttribCollection(DaliOsmInputTypes.AttributeInpIsPlugAndPlay));
                  }
               }
               else
               {
                  // The motion sensor branch follows the same shape as the button branch. It adds
                  // the type accessor first and then adds the extra accessors only for
                  // plug-and-play sensors.
                  var daliMotionSensorSelection = fixtureSelectionObject as DaliOsmInputPirSelectionObject;
                  if (daliMotionSensorSelection != null)
                  {
                     if (daliMotionSensorSelection.SelectedUniqueDeviceType == DaliOsmInputTypes.DaliPir)
                     {
                        var typeProps = TypeDescriptor.GetProperties(typeof(DaliOsmInputPirSelectionObject));
                        properties.Add(new RoundingPropertyDataAccessor(daliMotionSensorSelection,
                                                                        typeProps.Find(
                                                                           GeneratedStrings.InpTypePropertyName,
                                                                           false)));
                        // Range in feet and sensitivity are the accessors that depend on
                        // plug-and-play here. A matching PIR selection contributes either one
                        // accessor or three.
                        if (daliMotionSensorSelection.InpIsPlugAndPlay == true)
                        {
                           properties.Add(new RoundingPropertyDataAccessor(daliMotionSensorSelection,
                                                                           typeProps.Find(
                                                                              GeneratedStrings
                                                                                 .InpPirRangeFeetPropertyName,
                                                                              false)));
                           properties.Add(new RoundingPropertyDataAccessor(daliMotionSensorSelection,
                                                                           typeProps.Find(
                                                                              GeneratedStrings
                                                                                 .InpPirSensitivityPropertyName,
                                                                              false)));
                        }

                        // Called after the PIR accessors, regardless of the plug-and-play state,
                        // with the same attribute key as the button branch.
                        this.AddAttributeDescriptors(
                           daliMotionSensorSelection.GetAttribCollection(DaliOsmInputTypes
                              .AttributeInpIsPlugAndPlay));
                     }
                  }
                  else
                  {
                     // Tried only after the ballast, button and PIR casts have all failed.
                     var daliLightSensorSelection = fixtureSelectionObject as DaliOsmInputLightSensorSelectionObject;
                     if (daliLightSensorSelection != null)
                     {
                        if (daliLightSensorSelection.SelectedUniqueDeviceType == DaliOsmInputTypes.DaliLightSensor)
                        {
                           var typeProps = TypeDescriptor.GetProperties(typeof(DaliOsmInputLightSensorSelectionObject));
                           // The three lux accessors, for on level, off level and hysteresis, are
                           // added for every matching light sensor selection, whether or not it is
                           // plug-and-play.
                           properties.Add(new RoundingPropertyDataAccessor(daliLightSensorSelection,
                                                                           typeProps.Find(
                                                                              GeneratedStrings
                                                                                 .InpCrossLightSensorOnLuxPropertyName,
                                                                              false)));
                           properties.Add(new RoundingPropertyDataAccessor(daliLightSensorSelection,
                                                                           typeProps.Find(
                                                                              GeneratedStrings
                                                                                 .InpCrossLightSensorOffLuxPropertyName,
                                                                              false)));
                           properties.Add(new RoundingPropertyDataAccessor(daliLightSensorSelection,
                                                                           typeProps.Find(
                                                                              GeneratedStrings
                                                                                 .InpCrossLightSensorHysteresisPropertyName,
                                                                              false)));
                           // Here the type accessor comes after the three lux accessors. The
                           // button and PIR branches put it first, so list order differs between
                           // these input kinds.
                           properties.Add(new RoundingPropertyDataAccessor(daliLightSensorSelection,
                                                                           typeProps.Find(
                                                                              GeneratedStrings.InpTypePropertyName,
                                                                              false)));
                           // Range, resolution and calibration are added only when
                           // InpIsPlugAndPlay equals true. A matching light sensor therefore
                           // contributes either four accessors or seven.
                           if (daliLightSensorSelection.InpIsPlugAndPlay == true)
                           {
                              properties.Add(new RoundingPropertyDataAccessor(daliLightSensorSelection,
                                                                              typeProps.Find(
                                                                                 GeneratedStrings
                                                                                    .InpLightSensorRangePropertyName,
                                                                                 false)));
                              properties.Add(new RoundingPropertyDataAccessor(daliLightSensorSelection,
                                                                              typeProps.Find(
                                                                                 GeneratedStrings
                                                                                    .InpLightSensorResolutionPropertyName,
                                                                                 false)));
                              properties.Add(new RoundingPropertyDataAccessor(daliLightSensorSelection,
                                                                              typeProps.Find(
                                                                                 GeneratedStrings
                                                                                    .InpLightSensorCalibrationPropertyName,
                                                                                 false)));
                           }

                           // Called after every light sensor accessor has been added, again with
                           // the AttributeInpIsPlugAndPlay collection.
                           this.AddAttributeDescriptors(
                              daliLightSensorSelection.GetAttribCollection(DaliOsmInputTypes
                                 .AttributeInpIsPlugAndPlay));
                        }
                     }
                     else
                     {
                        // None of the standard input branches from here on call
                        // AddAttributeDescriptors, unlike the ballast and OSM input branches
                        // above. Each of them only appends accessors.
                        var daliStdInputDeviceSelection = fixtureSelectionObject as DaliStdInputDeviceSelectionObject;
                        if (daliStdInputDeviceSelection != null)
                        {
                           if (daliStdInputDeviceSelection.SelectedUniqueDeviceType ==
                               DaliStdInputTypes.DaliStdInputDevice)
                           {
                              // A matching standard input device gets a single accessor, for the
                              // memory bank 2 script property. The accessor is given false and the
                              // three keyword name strings exactly as they are passed, and no
                              // other accessors are added for this type.
                              var typeProps = TypeDescriptor.GetProperties(typeof(DaliStdInputDeviceSelectionObject));
                              //memory bank 2 scripting device properties only
                              properties.Add(new DaliMemoryBankScriptPropertyDataAccessor(
                                                daliStdInputDeviceSelection,
                                                typeProps.Find(GeneratedStrings.DaliMemoryBank2ScriptPropName, false),
                                                false,  
                                                GeneratedStrings.DaliMb2ScriptGlobalAllKeywordName,
                                                GeneratedStrings.DaliMb2ScriptInstanceAllKeywordName,
                                                GeneratedStrings.DaliMb2ScriptButtonAllKeywordName));
                           }
                        }
                        else
                        {
                           var daliStdInputGenericSelection = fixtureSelectionObject as DaliStdInputGenericSelectionObject;
                           if (daliStdInputGenericSelection != null)
                           {
                              if (daliStdInputGenericSelection.SelectedUniqueDeviceType ==
                                  DaliStdInputTypes.DaliStdInputGeneric)
                              {
                                 // A matching generic standard input gets three accessors: name
                                 // reference, reference type and reference order.
                                 var typeProps =
                                    TypeDescriptor.GetProperties(typeof(DaliStdInputGenericSelectionObject));
                                 //changeable dali std input generic device properties
                                 properties.Add(new RoundingPropertyDataAccessor(daliStdInputGenericSelection,
                                                                                 typeProps.Find(
                                                                                    GeneratedStrings
                                                                                       .DaliStdInputGenericNameRefPropName,
                                                                                    false)));
                                 properties.Add(new RoundingPropertyDataAccessor(daliStdInputGenericSelection,
                                                                                 typeProps.Find(
                                                                                    GeneratedStrings
                                                                                       .DaliStdInputGenericRefTypePropName,
                                                                                    false)));
                                 properties.Add(new RoundingPropertyDataAccessor(daliStdInputGenericSelection,
                                                                                 typeProps.Find(
                                                                                    GeneratedStrings
                                                                                       .DaliStdInputGenericRefOrderPropName,
                                                                                    false)));
                              }
                           }
                           else
                           {
                              var daliStdInputLightSensorSelection = fixtureSelectionObject as DaliStdInputLightSensorSelectionObject;
                              if (daliStdInputLightSensorSelection != null)
                              {
                                 if (daliStdInputLightSensorSelection.SelectedUniqueDeviceType == DaliStdInputTypes.DaliStdInputLightSensor)
                                 {
                                    // The light sensor standard input adds six accessors in this
                                    // order: upper lux bound, lower lux bound, lux hysteresis,
                                    // channel count, reference type and reference order.
                                    var typeProps = TypeDescriptor.GetProperties(typeof(DaliStdInputLightSensorSelectionObject));
                                    //changeable dali std input light sensor device properties
                                    properties.Add(new RoundingPropertyDataAccessor(daliStdInputLightSensorSelection,
                                                                                    typeProps.Find(
                                                                                       GeneratedStrings
                                                                                          .DaliStdInputLightSensorLuxUpperBoundPropName,
                                                                                       false)));
                                    properties.Add(new RoundingPropertyDataAccessor(daliStdInputLightSensorSelection,
                                                                                    typeProps.Find(
                                                                                       GeneratedStrings
                                                                                          .DaliStdInputLightSensorLuxLowerBoundPropName,
                                                                                       false)));
                                    properties.Add(new RoundingPropertyDataAccessor(daliStdInputLightSensorSelection,
                                                                                    typeProps.Find(
                                                                                       GeneratedStrings
                                                                                          .DaliStdInputLightSensorLuxHysteresisPropName,
                                                                                       false)));
                                    // The channel count, reference type and reference order names
                                    // are shared with the generic input. Find looks them up on the
                                    // light sensor selection type, so a match depends on that type
                                    // exposing properties with those exact names.
                                    properties.Add(new RoundingPropertyDataAccessor(daliStdInputLightSensorSelection,
                                                                                    typeProps.Find(
                                                                                       GeneratedStrings
                                                                                          .DaliStdInputGenericChannelCountPropName,
                                                                                       false)));
                                    properties.Add(new RoundingPropertyDataAccessor(daliStdInputLightSensorSelection,
                                                                                    typeProps.Find(
                                                                                       GeneratedStrings
                                                                                          .DaliStdInputGenericRefTypePropName,
                                                                                       false)));
                                    properties.Add(new RoundingPropertyDataAccessor(daliStdInputLightSensorSelection,
                                                                                    typeProps.Find(
                                                                                       GeneratedStrings
                                                                                          .DaliStdInputGenericRefOrderPropName,
                                                                                       false)));
                                 }
                              }
                              else
                              {
                                 var daliStdInputMotionSensorSelection = fixtureSelectionObject as DaliStdInputOccupancySensorSelectionObject;
                                 if (daliStdInputMotionSensorSelection != null)
                                 {
                                    if (daliStdInputMotionSensorSelection.SelectedUniqueDeviceType == DaliStdInputTypes.DaliStdInputOccupancySensor)
                                    {
                                       // The occupancy sensor standard input adds eight accessors.
                                       // Its reference type and reference order entries reuse the
                                       // generic names and sit between the on-delay bound and the
                                       // PIR sampling speed.
                                       var typeProps = TypeDescriptor.GetProperties(typeof(DaliStdInputOccupancySensorSelectionObject));
                                       //changeable dali std input occupancy sensor device properties
                                       properties.Add(new RoundingPropertyDataAccessor(daliStdInputMotionSensorSelection,
                                                                                       typeProps.Find(
                                                                                          GeneratedStrings
                                                                                             .DaliStdInputOccupancySensorOnDelayUpperBoundPropName,
                                                                                          false)));
                                       properties.Add(new RoundingPropertyDataAccessor(daliStdInputMotionSensorSelection,
                                                                                       typeProps.Find(
                                                                                          GeneratedStrings
                                                                                             .DaliStdInputGenericRefTypePropName,
                                                                                          false)));
                                       properties.Add(new RoundingPropertyDataAccessor(daliStdInputMotionSensorSelection,
                                                                                       typeProps.Find(
                                                                                          GeneratedStrings
                                                                                             .DaliStdInputGenericRefOrderPropName,
                                                                                          false)));
                                       // Sampling speed is followed by the occupancy lux bounds,
                                       // the lux hysteresis and the occupied-delay upper bound,
                                       // which ends this type's accessors.
                                       properties.Add(new RoundingPropertyDataAccessor(daliStdInputMotionSensorSelection,
                                                                                       typeProps.Find(
                                                                                          GeneratedStrings
                                                                                             .DaliStdInputOccupancyPirSamplingSpeedPropName,
                                                                                          false)));
                                       properties.Add(new RoundingPropertyDataAccessor(daliStdInputMotionSensorSelection,
                                                                                       typeProps.Find(
                                                                                          GeneratedStrings
                                                                                             .DaliStdInputOccupancySensorLuxUpperBoundPropName,
                                                                                          false)));
                                       properties.Add(new RoundingPropertyDataAccessor(daliStdInputMotionSensorSelection,
                                                                                       typeProps.Find(
                                                                                          GeneratedStrings
                                                                                             .DaliStdInputOccupancySensorLuxLowerBoundPropName,
                                                                                          false)));
                                       properties.Add(new RoundingPropertyDataAccessor(daliStdInputMotionSensorSelection,
                                                                                       typeProps.Find(
                                                                                          GeneratedStrings
                                                                                             .DaliStdInputOccupancySensorLuxHysteresisPropName,
                                                                                          false)));
                                       properties.Add(new RoundingPropertyDataAccessor(daliStdInputMotionSensorSelection,
                                                                                       typeProps.Find(
                                                                                          GeneratedStrings
                                                                                             .DaliStdInputOccupancySensorOccupiedDelayUpperBoundPropName,
                                                                                          false)));
                                    }
                                 }
                                 else
                                 {
                                    var daliStdInputPushButtonSelection = fixtureSelectionObject as DaliStdInputPushButtonSelectionObject;
                                    if (daliStdInputPushButtonSelection != null)
                                    {
                                       if (daliStdInputPushButtonSelection.SelectedUniqueDeviceType == DaliStdInputTypes.DaliStdInputPushButton)
                                       {
                                          // The push button standard input adds twelve accessors:
                                          // cluster number, reference type, reference order, three
                                          // timing values and six flags for which press events are
                                          // included.
                                          var typeProps = TypeDescriptor.GetProperties(typeof(DaliStdInputPushButtonSelectionObject));
                                          //changeable dali std input push button device properties
                                          properties.Add(new RoundingPropertyDataAccessor(daliStdInputPushButtonSelection,
                                                                                          typeProps.Find(
                                                                                             GeneratedStrings
                                                                                                .DaliStdInputPushButtonClusterNumberPropName,
                                                                                             false)));
                                          properties.Add(new RoundingPropertyDataAccessor(daliStdInputPushButtonSelection,
                                                                                          typeProps.Find(
                                                                                             GeneratedStrings
                                                                                                .DaliStdInputGenericRefTypePropName,
                                                                                             false)));
                                          properties.Add(new RoundingPropertyDataAccessor(daliStdInputPushButtonSelection,
                                                                                          typeProps.Find(
                                                                                             GeneratedStrings
                                                                                                .DaliStdInputGenericRefOrderPropName,
                                                                                             false)));
                                          properties.Add(new RoundingPropertyDataAccessor(daliStdInputPushButtonSelection,
                                                                                          typeProps.Find(
                                                                                             GeneratedStrings
                                                                                                .DaliStdInputPushButtonShortPressIntervalPropName,
                                                                                             false)));
                                          properties.Add(new RoundingPropertyDataAccessor(daliStdInputPushButtonSelection,
                                                                                          typeProps.Find(
                                                                                             GeneratedStrings
                                                                                                .DaliStdInputPushButtonLongPressDelayPropName,
                                                                                             false)));
                                          properties.Add(new RoundingPropertyDataAccessor(daliStdInputPushButtonSelection,
                                                                                          typeProps.Find(
                                                                                             GeneratedStrings
                                                                                                .DaliStdInputPushButtonRepeatTimerPropName,
                                                                                             false)));
                                          // The six include accessors cover short, double and
                                          // triple presses, then long press start, repeat and
                                          // stop, appended in that order.
                                          properties.Add(new RoundingPropertyDataAccessor(daliStdInputPushButtonSelection,
                                                                                          typeProps.Find(
                                                                                             GeneratedStrings
                                                                                                .DaliStdInputPushButtonIncludeShortPressesPropName,
                                                                                             false)));
                                          properties.Add(new RoundingPropertyDataAccessor(daliStdInputPushButtonSelection,
                                                                                          typeProps.Find(
                                                                                             GeneratedStrings
                                                                                                .DaliStdInputPushButtonIncludeDoublePressesPropName,
                                                                                             false)));
                                          properties.Add(new RoundingPropertyDataAccessor(daliStdInputPushButtonSelection,
                                                                                          typeProps.Find(
                                                                                             GeneratedStrings
                                                                                                .DaliStdInputPushButtonIncludeTriplePressesPropName,
                                                                                             false)));
                                          properties.Add(new RoundingPropertyDataAccessor(daliStdInputPushButtonSelection,
                                                                                          typeProps.Find(
                                                                                             GeneratedStrings
                                                                                                .DaliStdInputPushButtonIncludeLongPressStartPropName,
                                                                                             false)));
                                          properties.Add(new RoundingPropertyDataAccessor(daliStdInputPushButtonSelection,
                                                                                          typeProps.Find(
                                                                                             GeneratedStrings
                                                                                                .DaliStdInputPushButtonIncludeLongPressRepeatPropName,
                                                                                             false)));
                                          properties.Add(new RoundingPropertyDataAccessor(daliStdInputPushButtonSelection,
                                                                                          typeProps.Find(
                                                                                             GeneratedStrings
                                                                                                .DaliStdInputPushButtonIncludeLongPressStopPropName,
                                                                                             false)));
                                       }
                                    }
                                    else
                                    {
                                       var daliStdInputAbsInputSelection = fixtureSelectionObject as DaliStdInputAbsoluteSelectionObject;
                                       if (daliStdInputAbsInputSelection != null)
                                       {
                                          if (daliStdInputAbsInputSelection.SelectedUniqueDeviceType == DaliStdInputTypes.DaliStdInputAbsolute)
                                          {
                                             // The absolute input gets only the shared reference
                                             // type and reference order accessors, looked up on
                                             // its own selection type.
                                             var typeProps = TypeDescriptor.GetProperties(typeof(DaliStdInputAbsoluteSelectionObject));
                                             //changeable dali std input potentiometer device properties
                                             properties.Add(new RoundingPropertyDataAccessor(daliStdInputAbsInputSelection,
                                                                                             typeProps.Find(
                                                                                                GeneratedStrings
                                                                                                   .DaliStdInputGenericRefTypePropName,
                                                                                                false)));
                                             properties.Add(new RoundingPropertyDataAccessor(daliStdInputAbsInputSelection,
                                                                                             typeProps.Find(
                                                                                                GeneratedStrings
                                                                                                   .DaliStdInputGenericRefOrderPropName,
                                                                                                false)));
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

            // Layout accessors are added for every fixture selection, whatever its DALI type. Zero
            // or one selected item gets absolute position and rotation accessors. Two or more
            // items also get the relative counterparts.
            if (fixtureSelectionObject.GetSelectedItems().Count <= 1)
            {
               var typeProps = TypeDescriptor.GetProperties(typeof(FixtureSelectionObject));
               // Only 2 and 3 dimensions are handled. A single item on a 2D layout gets five
               // accessors here, and on a 3D layout nine.
               switch (fixtureSelectionObject.CurrentLayout.Dimensions)
               {
                  case 2:
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings.xPositionPropertyName,
                                                                        false)));
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings.yPositionPropertyName,
                                                                        false)));
                     // In 2D the z rotation accessor is given
                     // DataGrid.CalculatedRotationDegreeDigits. The 3D rotation accessors in the
                     // single-item case use the constructor without it.
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings.rotationZPropertyName,
                                                                        false),
                                                                     DataGrid.CalculatedRotationDegreeDigits));
                     // The show and use flags are opposites. Show gets true when IsGeneric is
                     // false, and use gets true when IsGeneric is true.
                     properties.Add(new GenericDeviceDataAccessor(fixtureSelectionObject, typeProps.Find(
                                                                     GeneratedStrings
                                                                        .genericDeviceAllShowPropertyName, false),
                                                                  fixtureSelectionObject.IsGeneric == false));
                     properties.Add(new GenericDeviceDataAccessor(fixtureSelectionObject, typeProps.Find(
                                                                     GeneratedStrings
                                                                        .genericDeviceAllUsePropertyName, false),
                                                                  fixtureSelectionObject.IsGeneric == true));
                     break;
                  case 3:
                     // The 3D case adds a z position and x and y rotations on top of the 2D set,
                     // then the same pair of generic accessors.
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings.xPositionPropertyName,
                                                                        false)));
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings.yPositionPropertyName,
                                                                        false)));
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings.zPositionPropertyName,
                                                                        false)));
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings.rotationXPropertyName,
                                                                        false)));
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings.rotationYPropertyName,
                                                                        false)));
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings.rotationZPropertyName,
                                                                        false)));
                     properties.Add(new GenericDeviceDataAccessor(fixtureSelectionObject, typeProps.Find(
                                                                     GeneratedStrings
                                                                        .genericDeviceAllShowPropertyName, false),
                                                                  fixtureSelectionObject.IsGeneric == false));
                     properties.Add(new GenericDeviceDataAccessor(fixtureSelectionObject, typeProps.Find(
                                                                     GeneratedStrings
                                                                        .genericDeviceAllUsePropertyName, false),
                                                                  fixtureSelectionObject.IsGeneric == true));
                     // The flip rotation accessor exists only for 3D layouts. Its flag equals the
                     // use flag, true when IsGeneric is true.
                     properties.Add(new GenericDeviceDataAccessor(fixtureSelectionObject,
                                                                  typeProps.Find(
                                                                     GeneratedStrings
                                                                        .genericDeviceAllFlipRotationPropertyName, false),
                                                                  fixtureSelectionObject.IsGeneric == true));
                     break;
                  // Any other dimension count adds no layout accessors at all. The count is
                  // formatted into an error message and logged, and the method carries on to the
                  // selection's own accessors instead of failing.
                  default:
                     var msg = string.Format(GeneratedStrings.invalidLayoutDimensionsErrorFormat,
                                             fixtureSelectionObject.CurrentLayout.Dimensions);
                     // The two-string log4net GetLogger overload takes a repository name first and
                     // a logger name second.
                     LogManager.GetLogger(GeneratedStrings.SystemLoggerName, GeneratedStrings.KernelLogCategory)
                               .Error(msg);
                     break;
               }
            }
            else
            {
               // Used when two or more items are selected. Descriptors again come from
               // FixtureSelectionObject, so the absolute and relative accessors both point at
               // properties of the selection object.
               var typeProps = TypeDescriptor.GetProperties(typeof(FixtureSelectionObject));
               switch (fixtureSelectionObject.CurrentLayout.Dimensions)
               {
                  case 2:
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings.xPositionPropertyName,
                                                                        false)));
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings.yPositionPropertyName,
                                                                        false)));
                     // The relative x and y accessors follow the absolute ones. A 2D
                     // multi-selection gets eight accessors: four position, two rotation and two
                     // generic.
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings.xRelativePositionPropertyName,
                                                                        false)));
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings.yRelativePositionPropertyName,
                                                                        false)));
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings.rotationZPropertyName,
                                                                        false),
                                                                     DataGrid.CalculatedRotationDegreeDigits));
                     // The relative z rotation is given the same
                     // DataGrid.CalculatedRotationDegreeDigits as the absolute one in 2D.
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings
                                                                           .rotationZRelativePropertyName, false),
                                                                     DataGrid.CalculatedRotationDegreeDigits));
                     properties.Add(new GenericDeviceDataAccessor(fixtureSelectionObject, typeProps.Find(
                                                                     GeneratedStrings
                                                                        .genericDeviceAllShowPropertyName, false),
                                                                  fixtureSelectionObject.IsGeneric == false));
                     properties.Add(new GenericDeviceDataAccessor(fixtureSelectionObject, typeProps.Find(
                                                                     GeneratedStrings
                                                                        .genericDeviceAllUsePropertyName, false),
                                                                  fixtureSelectionObject.IsGeneric == true));
                     break;
                  case 3:
                     // For example, a two-item selection on a 3D layout gets fifteen accessors
                     // here: six absolute, six relative and three generic, including flip
                     // rotation.
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings.xPositionPropertyName,
                                                                        false)));
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings.yPositionPropertyName,
                                                                        false)));
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings.zPositionPropertyName,
                                                                        false)));
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings.rotationXPropertyName,
                                                                        false)));
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings.rotationYPropertyName,
                                                                        false)));
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings.rotationZPropertyName,
                                                                        false)));
                     // All relative accessors come after all absolute ones, first positions and
                     // then rotations, in x, y, z order.
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings
                                                                           .xRelativePositionPropertyName,
                                                                        false)));
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings
                                                                           .yRelativePositionPropertyName,
                                                                        false)));
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings
                                                                           .zRelativePositionPropertyName,
                                                                        false)));
                     // In 3D the relative rotation accessors, like the absolute ones, are built
                     // without the rotation digits argument.
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings
                                                                           .rotationXRelativePropertyName, false)));
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings
                                                                           .rotationYRelativePropertyName, false)));
                     properties.Add(new RoundingPropertyDataAccessor(fixtureSelectionObject,
                                                                     typeProps.Find(
                                                                        GeneratedStrings
                                                                           .rotationZRelativePropertyName, false)));
                     // The generic accessors close the layout section with the same flags as in
                     // the single-item 3D case.
                     properties.Add(new GenericDeviceDataAccessor(fixtureSelectionObject, typeProps.Find(
                                                                     GeneratedStrings
                                                                        .genericDeviceAllShowPropertyName, false),
                                                                  fixtureSelectionObject.IsGeneric == false));
                     properties.Add(new GenericDeviceDataAccessor(fixtureSelectionObject, typeProps.Find(
                                                                     GeneratedStrings
                                                                        .genericDeviceAllUsePropertyName, false),
                                                                  fixtureSelectionObject.IsGeneric == true));
                     properties.Add(new GenericDeviceDataAccessor(fixtureSelectionObject,
                                                                  typeProps.Find(
                                                                     GeneratedStrings
                                                                        .genericDeviceAllFlipRotationPropertyName, false),
                                                                  fixtureSelectionObject.IsGeneric == true));
                     break;
                  // Same handling as the single-item branch. An unsupported dimension count is
                  // logged and no layout accessors are added.
                  default:
                     var msg = string.Format(GeneratedStrings.invalidLayoutDimensionsErrorFormat,
                                             fixtureSelectionObject.CurrentLayout.Dimensions);
                     LogManager.GetLogger(GeneratedStrings.SystemLoggerName, GeneratedStrings.KernelLogCategory)
                               .Error(msg);
                     break;
               }
            }

            // Appended last, after the layout accessors. This single-argument overload takes only
            // the selection, unlike the three-argument call used for managed devices.
            properties.AddRange(this.AddProperties(fixtureSelectionObject));
         }

         // Returns the list built above, never null. For a fixture selection the order is group
         // accessors, then device or configuration accessors, then DALI type accessors, then
         // layout accessors, then the selection's own accessors.
         return properties;
      }
   }
}
