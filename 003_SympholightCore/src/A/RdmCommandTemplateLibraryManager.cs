/*
 * Builds and keeps a registry of RDM command-template libraries, keyed by library Guid. Libraries
 * read through an injected reader are combined with one standard library built in code, and each
 * id is registered once. LoadPersistentLibraries drives the flow: it imports the stored libraries,
 * appends the result of CreateStandardLibrary, then copies each library into the _libraries
 * dictionary, logging and counting any whose id is already present. CreateStandardLibrary calls a
 * chain of static Add...Command helpers. Each helper creates one or two templates for a Pid,
 * typically a get and a set variant, attaches any typed input items, and adds them to the library.
 * The Libraries property returns a read-only snapshot of the registered libraries, so it is empty
 * until LoadPersistentLibraries has run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Contracts.Internal.RdmCommand;
using log4net;
using SympholightCore.Workflow.Blocks.Rdm.PersistentCommand;

namespace A
{
  /// <summary>
  /// This class defines the obligatory template library.
  /// </summary>
  internal class RdmCommandTemplateLibraryManager : IRdmCommandTemplateLibraryManager
  {
    /// <summary>
    /// Source of the stored libraries. It is read only in LoadPersistentLibraries, and the
    /// constructor check guarantees it is not null there.
    /// </summary>
    private readonly IRdmCommandTemplateLibraryReader _reader;
    /// <summary>
    /// Registered libraries keyed by their Id. Entries are only added, never removed or replaced.
    /// The first library seen with a given id therefore stays for the life of this instance, and
    /// any later library with that id is counted as a duplicate instead.
    /// </summary>
    private readonly IDictionary<Guid, IRdmCommandTemplateLibrary> _libraries = new Dictionary<Guid, IRdmCommandTemplateLibrary>();
    /// <summary>
    /// log4net logger obtained by repository and logger name. It records duplicate library ids and
    /// any FormatException raised while the standard library is built.
    /// </summary>
    private readonly ILog _log = LogManager.GetLogger(OPS.K(4360), OPS.K(45083));

    /// <summary>
    /// The reader is the only dependency. Construction does no loading, so Libraries returns an
    /// empty list until LoadPersistentLibraries has been called.
    /// </summary>
    public RdmCommandTemplateLibraryManager(IRdmCommandTemplateLibraryReader reader)
    {
      // Rejecting null here lets LoadPersistentLibraries call the reader without a check of its
      // own.
      if (null == reader)
      {
        throw new ArgumentNullException(OPS.K(45154));
      }

      // The reference is stored as given and used again on every call to LoadPersistentLibraries.
      _reader = reader;
    }

    /// <summary>
    /// Returns a new library object on each call. The method is static and touches no field, so it
    /// has no effect on the registry until the caller adds the result. Every template id and the
    /// library id pass through Guid.Parse. A malformed id therefore throws FormatException out of
    /// this method, and the partly filled library is never returned.
    /// </summary>
    private static IRdmCommandTemplateLibrary CreateStandardLibrary()
    {
      // Guid.Parse accepts the usual Guid text forms and throws FormatException for any other
      // text. LoadPersistentLibraries catches that exception.
      IRdmCommandTemplateLibrary library = new RdmCommandTemplateLibrary
              {
                Id = Guid.Parse(OPS.K(24194)),
                Version = 1,
                DisplayName = OPS.K(24271)
              };

      // Each helper adds its templates directly into this single library object. The calls run in
      // the sequence written here, and a maintainer adding a new helper must also add a call to
      // this list, or its templates never reach the library.
      AddCommsStatusCommands(ref library);
      AddProductDetailIdListCommand(ref library);
      AddDeviceModelDescriptionCommand(ref library);
      AddManufacturerLabelCommand(ref library);
      AddDeviceLabelGetCommand(ref library);
      AddDeviceLabelSetCommand(ref library);
      AddFactoryDefaultsGetCommand(ref library);
      AddFactoryDefaultsSetCommand(ref library);
      // The language set template is added before the language get template. This is the reverse
      // of the order in which the two helpers are declared below.
      AddLanguageCapabilitiesCommand(ref library);
      AddLanguageSetCommand(ref library);
      AddLanguageGetCommand(ref library);
      AddSoftwareVersionLabelCommand(ref library);
      AddBootSoftwareVersionIdCommand(ref library);
      AddBootSoftwareVersionLabelCommand(ref library);
      AddDmxPersonalityGetCommand(ref library);
      AddDmxPersonalitySetCommand(ref library);
      AddDmxPersonalityDescriptionCommand(ref library);
      AddDmxStartAddressCommands(ref library);
      AddSlotInfoCommand(ref library);
      AddSlotDescriptionCommand(ref library);
      AddDefaultSlotValueCommand(ref library);
      AddSensorDefinitionCommand(ref library);
      AddSensorValueGetCommand(ref library);
      AddSensorValueSetCommand(ref library);
      AddSecondSensorValueSetCommand(ref library);
      AddDeviceHoursCommands(ref library);
      AddLampHoursCommands(ref library);
      AddLampStrikesCommands(ref library);
      AddLampStateCommands(ref library);
      AddLampOnModeCommands(ref library);
      AddDevicePowerCyclesCommands(ref library);
      AddDisplayInvertCommands(ref library);
      AddDisplayLevelCommands(ref library);
      AddPanInvertCommands(ref library);
      AddTiltInvertCommands(ref library);
      AddPanTiltSwapCommands(ref library);
      AddRealTimeClockCommands(ref library);
      AddIdentifyDeviceCommands(ref library);
      AddResetDeviceCommand(ref library);
      AddPowerStateCommands(ref library);
      AddPerformSelfTestCommands(ref library);
      AddSelfTestDescriptionCommand(ref library);
      AddCapturePresetCommand(ref library);
      AddPresetPlaybackCommands(ref library);
      // The library already holds every template added by the calls above. It carries no
      // registration state of its own, so registering it is left to the caller.
      return library;
    }

    /// <summary>
    /// Adds two templates on Pid 21 that differ only in command class, Id and texts. Neither
    /// template has input items, so the set variant defines no fields for the user to fill.
    /// </summary>
    private static void AddCommsStatusCommands(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate getCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(24296)),
                                Pid = 21,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(24373),
                                Description = OPS.K(24422)
                              };

      // The get template is added before the set template is even built. If the second Guid.Parse
      // fails, the get template is already in the library, but the exception still abandons the
      // whole library in CreateStandardLibrary.
      library.AddCommandTemplate(getCommand);
      IRdmCommandTemplate setCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(24576)),
                                Pid = 21,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(24653),
                                Description = OPS.K(24706)
                              };

      library.AddCommandTemplate(setCommand);
    }

    /// <summary>
    /// A single get template on Pid 112 with no input items.
    /// </summary>
    private static void AddProductDetailIdListCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(24844)),
                                Pid = 112,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(24921),
                                Description = OPS.K(24974)
                              };

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// A get-only template on Pid 128. It has no items, so it defines no user input.
    /// </summary>
    private static void AddDeviceModelDescriptionCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(25222)),
                                Pid = 128,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(25299),
                                Description = OPS.K(25356)
                              };

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// A get-only template on Pid 129 with no items, built in the same way as the two templates
    /// above.
    /// </summary>
    private static void AddManufacturerLabelCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(25451)),
                                Pid = 129,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(25528),
                                Description = OPS.K(25573)
                              };

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// The get half of Pid 130. Its set half comes from the next helper, and the two are joined
    /// only by the shared Pid.
    /// </summary>
    private static void AddDeviceLabelGetCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(25678)),
                                Pid = 130,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(25755),
                                Description = OPS.K(25788)
                              };

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// The set half of Pid 130. It differs from the get half by command class and by the one string
    /// input item added below.
    /// </summary>
    private static void AddDeviceLabelSetCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(25853)),
                                Pid = 130,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(25930),
                                Description = OPS.K(25963)
                              };

      // No Default is assigned, so the field starts at its initial value. The language set item is
      // the only string field in this library that receives a default.
      command.AddCommandTemplateItem(new RdmCommandTemplateItemStringField
                               {
                                 DisplayName = OPS.K(26028),
                                 Description = OPS.K(26053)
                               });

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// A get template on Pid 144 with no items. The matching set template comes from the next
    /// helper.
    /// </summary>
    private static void AddFactoryDefaultsGetCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(26106)),
                                Pid = 144,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(26183),
                                Description = OPS.K(26224)
                              };

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// A set template on Pid 144. Like the get template, it has no input items.
    /// </summary>
    private static void AddFactoryDefaultsSetCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(26372)),
                                Pid = 144,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(26449),
                                Description = OPS.K(26490)
                              };

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// A get-only template on Pid 160 with no items.
    /// </summary>
    private static void AddLanguageCapabilitiesCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(26577)),
                                Pid = 160,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(26654),
                                Description = OPS.K(26705)
                              };

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// A get template on Pid 176. CreateStandardLibrary calls this helper after the set helper
    /// below.
    /// </summary>
    private static void AddLanguageGetCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(26796)),
                                Pid = 176,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(26873),
                                Description = OPS.K(26898)
                              };

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// A set template on Pid 176. It carries one string field that starts with a default value.
    /// </summary>
    private static void AddLanguageSetCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(26993)),
                                Pid = 176,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(27070),
                                Description = OPS.K(27095)
                              };

      // The default text comes from OPS.K just like the labels. This makes it the only string item
      // in the library with a preset value.
      command.AddCommandTemplateItem(new RdmCommandTemplateItemStringField
                               {
                                 DisplayName = OPS.K(27190),
                                 Description = OPS.K(27217),
                                 Default = OPS.K(27344)
                               });

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// Pids 192, 193 and 194 each get one get-only template with no items, from this helper and the
    /// next two.
    /// </summary>
    private static void AddSoftwareVersionLabelCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(27349)),
                                Pid = 192,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(27426),
                                Description = OPS.K(27479)
                              };

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// A get-only template on Pid 193 with no items.
    /// </summary>
    private static void AddBootSoftwareVersionIdCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(27552)),
                                Pid = 193,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(27629),
                                Description = OPS.K(27686)
                              };

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// A get-only template on Pid 194 with no items.
    /// </summary>
    private static void AddBootSoftwareVersionLabelCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(27787)),
                                Pid = 194,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(27864),
                                Description = OPS.K(27927)
                              };

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// A get template on Pid 224. The matching set template, with its byte input, comes from the
    /// next helper.
    /// </summary>
    private static void AddDmxPersonalityGetCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(28006)),
                                Pid = 224,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(28083),
                                Description = OPS.K(28122)
                              };

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// A set template on Pid 224 with one byte input field.
    /// </summary>
    private static void AddDmxPersonalitySetCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(28298)),
                                Pid = 224,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(28375),
                                Description = OPS.K(28414)
                              };

      // The bounds 0x0 to 0xff cover the whole byte range, so the limits exclude no value. The
      // field starts at 0.
      command.AddCommandTemplateItem(new RdmCommandTemplateItemByteField
                               {
                                 DisplayName = OPS.K(28473),
                                 Description = OPS.K(28496),
                                 Min = (byte) 0x0,
                                 Max = (byte) 0xff,
                                 Default = (byte) 0x0
                               });

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// Although this is a get template on Pid 225, it still carries a byte input item. A get
    /// template is not limited to an empty item list.
    /// </summary>
    private static void AddDmxPersonalityDescriptionCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(28630)),
                                Pid = 225,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(28707),
                                Description = OPS.K(28770)
                              };

      // Min, Max and Default are not assigned here, so they stay at the field's initial values.
      // Compare the byte field for Pid 224, which sets all three.
      command.AddCommandTemplateItem(new RdmCommandTemplateItemByteField
                               {
                                 DisplayName = OPS.K(28889),
                                 Description = OPS.K(28940)
                               });

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// Get and set templates on Pid 240. Only the set template receives an input field.
    /// </summary>
    private static void AddDmxStartAddressCommands(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate getCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(29152)),
                                Pid = 240,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(29229),
                                Description = OPS.K(29272)
                              };

      library.AddCommandTemplate(getCommand);
      IRdmCommandTemplate setCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(29343)),
                                Pid = 240,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(29420),
                                Description = OPS.K(29463)
                              };

      // Accepts 1 through 512, which is 512 distinct values. 512 is larger than the byte maximum
      // of 255, so this item is a 16-bit field rather than a byte field.
      setCommand.AddCommandTemplateItem(new RdmCommandTemplateItemInt16Field
                               {
                                 Min = 1,
                                 Max = 512,
                                 DisplayName = OPS.K(29534),
                                 Description = OPS.K(29569)
                               });

      library.AddCommandTemplate(setCommand);
    }

    /// <summary>
    /// A get-only template on Pid 288 with no items.
    /// </summary>
    private static void AddSlotInfoCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(29811)),
                                Pid = 288,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(29888),
                                Description = OPS.K(29915)
                              };

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// A get template on Pid 289 with one 16-bit input item.
    /// </summary>
    private static void AddSlotDescriptionCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(30105)),
                                Pid = 289,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(30182),
                                Description = OPS.K(30223)
                              };

      // Accepts 0 through 511. That is the same count of 512 values as the start-address item on
      // Pid 240, but it starts at zero instead of one. For example, 511 is valid here but 512 is
      // not, while 512 is valid on Pid 240.
      command.AddCommandTemplateItem(new RdmCommandTemplateItemInt16Field
                               {
                                 Min = 0,
                                 Max = 511,
                                 DisplayName = OPS.K(30342),
                                 Description = OPS.K(30357)
                               });

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// A get-only template on Pid 290 with no items.
    /// </summary>
    private static void AddDefaultSlotValueCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(30515)),
                                Pid = 290,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(30592),
                                Description = OPS.K(30637)
                              };

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// A get template on Pid 512 with a byte input that starts at 0.
    /// </summary>
    private static void AddSensorDefinitionCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(30917)),
                                Pid = 512,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(30994),
                                Description = OPS.K(31037)
                              };

      // The range stops at 254, so 255 is rejected here. The set templates on Pids 513 and 514
      // allow 255, so for example the value 255 is valid for those set templates but not for this
      // get template or the Pid 513 get template.
      command.AddCommandTemplateItem(new RdmCommandTemplateItemByteField
                               {
                                 DisplayName = OPS.K(31126),
                                 Description = OPS.K(31145),
                                 Default = (byte) 0,
                                 Min = (byte) 0,
                                 Max = (byte) 254
                               });

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// A get template on Pid 513. Its input item repeats the Pid 512 item field for field.
    /// </summary>
    private static void AddSensorValueGetCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(31230)),
                                Pid = 513,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(31307),
                                Description = OPS.K(31340)
                              };

      // This is a new field object with the same keys and bounds as the Pid 512 item. Each
      // template therefore owns its item, and changing one item object does not alter the other.
      command.AddCommandTemplateItem(new RdmCommandTemplateItemByteField
                               {
                                 DisplayName = OPS.K(31126),
                                 Description = OPS.K(31145),
                                 Default = (byte) 0,
                                 Min = (byte) 0,
                                 Max = (byte) 254
                               });

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// A set template on Pid 513. It keeps the item's display-name key but switches to a different
    /// description key and widens Max to 255.
    /// </summary>
    private static void AddSensorValueSetCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(31433)),
                                Pid = 513,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(31510),
                                Description = OPS.K(31547)
                              };

      // The range 0 to 255 covers every byte value. This is one value wider than the Pid 512 and
      // 513 get items, which stop at 254.
      command.AddCommandTemplateItem(new RdmCommandTemplateItemByteField
                               {
                                 DisplayName = OPS.K(31126),
                                 Description = OPS.K(31739),
                                 Default = (byte) 0,
                                 Min = (byte) 0,
                                 Max = (byte) 255
                               });

      library.AddCommandTemplate(command);
    }

    private static void AddSecondSensorValueSetCommand(ref IRdmCommandTemplateLibrary library)
    {
      // This template uses Pid 514 with the RdmSet class, and its item is identical to the one
      // above. Its Pid, Id, display name and description differ, so it is a separate entry in
      // the library.
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(31875)),
                                Pid = 514,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(31952),
                                Description = OPS.K(31991)
                              };

      command.AddCommandTemplateItem(new RdmCommandTemplateItemByteField
                               {
                                 DisplayName = OPS.K(31126),
                                 Description = OPS.K(31739),
                                 Default = (byte) 0,
                                 Min = (byte) 0,
                                 Max = (byte) 255
                               });

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// Get and set templates on Pid 1024. The set template takes a single unsigned 32-bit value.
    /// </summary>
    private static void AddDeviceHoursCommands(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate getCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(32106)),
                                Pid = 1024,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(32183),
                                Description = OPS.K(32216)
                              };

      library.AddCommandTemplate(getCommand);
      IRdmCommandTemplate setCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(32348)),
                                Pid = 1024,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(32425),
                                Description = OPS.K(32458)
                              };

      // Min 0U equals the lowest UInt32 value, so it rejects nothing. Max is not assigned, so the
      // upper limit stays at the field's initial value.
      setCommand.AddCommandTemplateItem(new RdmCommandTemplateItemUInt32Field
                               {
                                 Min = 0U,
                                 DisplayName = OPS.K(32590),
                                 Description = OPS.K(32615)
                               });

      library.AddCommandTemplate(setCommand);
    }

    /// <summary>
    /// Pid 1025 follows exactly the same pattern as Pid 1024: a get template with no items, and a
    /// set template with one UInt32 field whose Min is 0.
    /// </summary>
    private static void AddLampHoursCommands(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate getCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(32736)),
                                Pid = 1025,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(32813),
                                Description = OPS.K(32842)
                              };

      library.AddCommandTemplate(getCommand);
      IRdmCommandTemplate setCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(32947)),
                                Pid = 1025,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(33024),
                                Description = OPS.K(33053)
                              };

      // As for device hours, the explicit Min of 0 matches the type's lowest value and no Max is
      // given.
      setCommand.AddCommandTemplateItem(new RdmCommandTemplateItemUInt32Field
                               {
                                 Min = 0U,
                                 DisplayName = OPS.K(33158),
                                 Description = OPS.K(33179)
                               });

      library.AddCommandTemplate(setCommand);
    }

    /// <summary>
    /// Pid 1026 repeats the same get/set pattern with one UInt32 set field.
    /// </summary>
    private static void AddLampStrikesCommands(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate getCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(33274)),
                                Pid = 1026,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(33351),
                                Description = OPS.K(33384)
                              };

      library.AddCommandTemplate(getCommand);
      IRdmCommandTemplate setCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(33461)),
                                Pid = 1026,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(33538),
                                Description = OPS.K(33571)
                              };

      // Min 0U again matches the type's floor and Max is left unset. This is the third UInt32
      // field in this library built this way.
      setCommand.AddCommandTemplateItem(new RdmCommandTemplateItemUInt32Field
                               {
                                 Min = 0U,
                                 DisplayName = OPS.K(33648),
                                 Description = OPS.K(33673)
                               });

      library.AddCommandTemplate(setCommand);
    }

    /// <summary>
    /// Get and set templates on Pid 1027. The set template takes its single value from a byte
    /// combobox instead of a free-entry field.
    /// </summary>
    private static void AddLampStateCommands(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate getCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(33740)),
                                Pid = 1027,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(33817),
                                Description = OPS.K(33846)
                              };

      library.AddCommandTemplate(getCommand);
      IRdmCommandTemplate setCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(33887)),
                                Pid = 1027,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(33964),
                                Description = OPS.K(33993)
                              };

      // Unlike the field items, a combobox receives its display name and description through the
      // constructor rather than through an object initializer.
      var lampStateCombobox = new RdmCommandTemplateItemByteCombobox(OPS.K(34040), OPS.K(34061));
      // The default of 1 matches the value of the second entry added below, so the preset choice
      // is one of the listed options.
      lampStateCombobox.Default = (byte) 1;
      // Entries are added in ascending value order, 0 through 4 and then 127. Each entry pairs a
      // display name with the byte it stands for.
      lampStateCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(34112),
                                                  Value = (byte) 0x0,
                                                  Description = OPS.K(34129)
                                                });

      // This entry, like the entry for 127, has no Description. It carries only a display name and
      // a value.
      lampStateCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(34188),
                                                  Value = (byte) 01
                                                });

      lampStateCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(34203),
                                                  Value = (byte) 02,
                                                  Description = OPS.K(34226)
                                                });

      lampStateCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(34259),
                                                  Value = (byte) 03,
                                                  Description = OPS.K(34284)
                                                });

      lampStateCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(34341),
                                                  Value = (byte) 04,
                                                  Description = OPS.K(34374)
                                                });

      // Value 127 breaks the run of 0 to 4. A value between 5 and 126 has no entry, so it cannot
      // be picked from this list.
      lampStateCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(34413),
                                                  Value = (byte) 127
                                                });

      // The combobox is attached only after all six entries exist. The get template on Pid 1027
      // gets no item.
      setCommand.AddCommandTemplateItem(lampStateCombobox);
      library.AddCommandTemplate(setCommand);
    }

    /// <summary>
    /// Get and set templates on Pid 1028. The set template uses a four-entry byte combobox with
    /// values 0 to 3.
    /// </summary>
    private static void AddLampOnModeCommands(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate getCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(34434)),
                                Pid = 1028,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(34511),
                                Description = OPS.K(34544)
                              };

      library.AddCommandTemplate(getCommand);
      IRdmCommandTemplate setCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(34720)),
                                Pid = 1028,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(34797),
                                Description = OPS.K(34830)
                              };

      // This is the only combobox in the standard library with no Default assigned. Every other
      // combobox here sets one explicitly.
      var lampOnModeCombobox = new RdmCommandTemplateItemByteCombobox(OPS.K(35006), OPS.K(35031));
      // Display-name key 35197 labels value 0 here and also in the display, pan, tilt and
      // pan/tilt-swap comboboxes. Key 35403 labels value 2 in this list but value 1 in those four.
      lampOnModeCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(35197),
                                                  Value = (byte) 0x0,
                                                  Description = OPS.K(35204)
                                                });

      lampOnModeCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(35307),
                                                  Value = (byte) 01,
                                                  Description = OPS.K(35314)
                                                });

      lampOnModeCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(35403),
                                                  Value = (byte) 02,
                                                  Description = OPS.K(35408)
                                                });

      lampOnModeCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(35487),
                                                  Value = (byte) 03,
                                                  Description = OPS.K(35522)
                                                });

      // Only the set template on Pid 1028 receives the combobox. The get template was added above
      // with no items.
      setCommand.AddCommandTemplateItem(lampOnModeCombobox);
      library.AddCommandTemplate(setCommand);
    }

    /// <summary>
    /// Get and set templates on Pid 1029. The set template takes one unsigned 32-bit value.
    /// </summary>
    private static void AddDevicePowerCyclesCommands(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate getCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(35625)),
                                Pid = 1029,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(35702),
                                Description = OPS.K(35749)
                              };

      library.AddCommandTemplate(getCommand);
      IRdmCommandTemplate setCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(35822)),
                                Pid = 1029,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(35899),
                                Description = OPS.K(35946)
                              };

      // Unlike the three UInt32 fields for hours and strikes, this field has no Min assigned, so
      // both of its bounds stay at the field's initial values.
      setCommand.AddCommandTemplateItem(new RdmCommandTemplateItemUInt32Field
                               {
                                 DisplayName = OPS.K(36019),
                                 Description = OPS.K(36058)
                               });

      library.AddCommandTemplate(setCommand);
    }

    /// <summary>
    /// Get and set templates on Pid 1280. The set template offers a three-entry combobox that
    /// defaults to 0.
    /// </summary>
    private static void AddDisplayInvertCommands(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate getCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(36234)),
                                Pid = 1280,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(36311),
                                Description = OPS.K(36348)
                              };

      library.AddCommandTemplate(getCommand);
      IRdmCommandTemplate setCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(36429)),
                                Pid = 1280,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(36506),
                                Description = OPS.K(36543)
                              };

      var displayInvertCombobox = new RdmCommandTemplateItemByteCombobox(OPS.K(36624), OPS.K(36669));
      // The default of 0 matches the first entry below.
      displayInvertCombobox.Default = (byte) 0;
      displayInvertCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(35197),
                                                  Value = (byte) 0x0,
                                                  Description = OPS.K(36849)
                                                });

      displayInvertCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(35403),
                                                  Value = (byte) 01,
                                                  Description = OPS.K(36910)
                                                });

      // The third entry, value 2, makes this the only one of the on/off-style comboboxes with more
      // than two options. The pan invert, tilt invert and pan/tilt-swap lists each stop at value
      // 1.
      displayInvertCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(36991),
                                                  Value = (byte) 02,
                                                  Description = OPS.K(37000)
                                                });

      setCommand.AddCommandTemplateItem(displayInvertCombobox);
      library.AddCommandTemplate(setCommand);
    }

    /// <summary>
    /// Get and set templates on Pid 1281. The set template takes a single byte.
    /// </summary>
    private static void AddDisplayLevelCommands(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate getCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(37127)),
                                Pid = 1281,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(37204),
                                Description = OPS.K(37239)
                              };

      library.AddCommandTemplate(getCommand);
      IRdmCommandTemplate setCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(37322)),
                                Pid = 1281,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(37399),
                                Description = OPS.K(37434)
                              };

      // Only Default is assigned. 255 is the highest byte value, and Min and Max stay at the
      // field's initial values.
      setCommand.AddCommandTemplateItem(new RdmCommandTemplateItemByteField
                               {
                                 DisplayName = OPS.K(37517),
                                 Description = OPS.K(37544),
                                 Default = (byte) 255
                               });

      library.AddCommandTemplate(setCommand);
    }

    /// <summary>
    /// Get and set templates on Pid 1536, with a two-entry byte combobox that defaults to 0.
    /// </summary>
    private static void AddPanInvertCommands(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate getCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(37688)),
                                Pid = 1536,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(37765),
                                Description = OPS.K(37794)
                              };

      library.AddCommandTemplate(getCommand);
      IRdmCommandTemplate setCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(37867)),
                                Pid = 1536,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(37944),
                                Description = OPS.K(37973)
                              };

      // Pan invert, tilt invert and pan/tilt swap each build their combobox the same way. Each
      // uses the 35197/35403 display-name pair for values 0 and 1, with its own description keys.
      var panInvertCombobox = new RdmCommandTemplateItemByteCombobox(OPS.K(38030), OPS.K(38067));
      panInvertCombobox.Default = (byte) 0;
      panInvertCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(35197),
                                                  Value = (byte) 0x0,
                                                  Description = OPS.K(38114)
                                                });

      panInvertCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(35403),
                                                  Value = (byte) 01,
                                                  Description = OPS.K(38155)
                                                });

      setCommand.AddCommandTemplateItem(panInvertCombobox);
      library.AddCommandTemplate(setCommand);
    }

    /// <summary>
    /// Pid 1537 mirrors Pid 1536: a get template with no items, and a set template with a two-entry
    /// combobox whose default is 0.
    /// </summary>
    private static void AddTiltInvertCommands(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate getCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(38188)),
                                Pid = 1537,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(38265),
                                Description = OPS.K(38296)
                              };

      library.AddCommandTemplate(getCommand);
      IRdmCommandTemplate setCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(38371)),
                                Pid = 1537,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(38448),
                                Description = OPS.K(38479)
                              };

      // The same two display-name keys as the pan invert list are reused here. Only the combobox's
      // own labels and the entry descriptions differ.
      var tiltInvertCombobox = new RdmCommandTemplateItemByteCombobox(OPS.K(38538), OPS.K(38577));
      tiltInvertCombobox.Default = (byte) 0;
      tiltInvertCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(35197),
                                                  Value = (byte) 0x0,
                                                  Description = OPS.K(38626)
                                                });

      tiltInvertCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(35403),
                                                  Value = (byte) 01,
                                                  Description = OPS.K(38669)
                                                });

      setCommand.AddCommandTemplateItem(tiltInvertCombobox);
      library.AddCommandTemplate(setCommand);
    }

    /// <summary>
    /// Pid 1538 follows the same two-option pattern as Pids 1536 and 1537.
    /// </summary>
    private static void AddPanTiltSwapCommands(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate getCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(38704)),
                                Pid = 1538,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(38781),
                                Description = OPS.K(38816)
                              };

      library.AddCommandTemplate(getCommand);
      IRdmCommandTemplate setCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(38895)),
                                Pid = 1538,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(38972),
                                Description = OPS.K(39007)
                              };

      // Again the default of 0 selects the first entry, and the entry display names are the shared
      // 35197/35403 pair.
      var panTiltSwapCombobox = new RdmCommandTemplateItemByteCombobox(OPS.K(39086), OPS.K(39129));
      panTiltSwapCombobox.Default = (byte) 0;
      panTiltSwapCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(35197),
                                                  Value = (byte) 0x0,
                                                  Description = OPS.K(39182)
                                                });

      panTiltSwapCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(35403),
                                                  Value = (byte) 01,
                                                  Description = OPS.K(39231)
                                                });

      setCommand.AddCommandTemplateItem(panTiltSwapCombobox);
      library.AddCommandTemplate(setCommand);
    }

    /// <summary>
    /// Get and set templates on Pid 1539. The set template carries a single date-time input.
    /// </summary>
    private static void AddRealTimeClockCommands(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate getCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(39272)),
                                Pid = 1539,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(39349),
                                Description = OPS.K(39388)
                              };

      library.AddCommandTemplate(getCommand);
      IRdmCommandTemplate setCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(39467)),
                                Pid = 1539,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(39544),
                                Description = OPS.K(39583)
                              };

      // DateTime.Now is read when CreateStandardLibrary runs, so the default holds the local time
      // at the moment of the load, not at the moment of use. Each call to LoadPersistentLibraries
      // builds a library with a fresh timestamp. The lower bound is a fixed date, and
      // DateTime.MaxValue leaves the upper end open to the largest value the type can hold.
      setCommand.AddCommandTemplateItem(new RdmCommandTemplateItemDateTimeField
                               {
                                 DisplayName = OPS.K(39662),
                                 Description = OPS.K(39681),
                                 Default = DateTime.Now,
                                 Min = new DateTime(2003, 1, 1),
                                 Max = DateTime.MaxValue
                               });

      library.AddCommandTemplate(setCommand);
    }

    /// <summary>
    /// Get and set templates on Pid 4096. The set template uses a two-entry combobox with values 0
    /// and 1 and a default of 0.
    /// </summary>
    private static void AddIdentifyDeviceCommands(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate getCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(39778)),
                                Pid = 4096,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(39855),
                                Description = OPS.K(39894)
                              };

      library.AddCommandTemplate(getCommand);
      IRdmCommandTemplate setCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(39973)),
                                Pid = 4096,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(40050),
                                Description = OPS.K(40089)
                              };

      var identifyCombobox = new RdmCommandTemplateItemByteCombobox(OPS.K(40168), OPS.K(40215));
      identifyCombobox.Default = (byte) 0;
      // These entries use display-name keys 19845 and 19810, not the 35197/35403 pair that the
      // invert and swap lists use for values 0 and 1.
      identifyCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(19845),
                                                  Value = (byte) 0x0,
                                                  Description = OPS.K(40316)
                                                });

      identifyCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(19810),
                                                  Value = (byte) 01,
                                                  Description = OPS.K(40403)
                                                });

      setCommand.AddCommandTemplateItem(identifyCombobox);
      library.AddCommandTemplate(setCommand);
    }

    /// <summary>
    /// Pid 4097 has a set template only. No get template is built for it anywhere in this library.
    /// </summary>
    private static void AddResetDeviceCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(40492)),
                                Pid = 4097,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(40569),
                                Description = OPS.K(40594)
                              };

      // The combobox reuses the command's own display-name key 40569 and the description key 40215
      // of the identify combobox.
      var resetCombobox = new RdmCommandTemplateItemByteCombobox(OPS.K(40569), OPS.K(40215));
      resetCombobox.Default = (byte) 0;
      // This list has two entries, with the values 1 and 255.
      resetCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(40631),
                                                  Value = (byte) 01,
                                                  Description = OPS.K(40652)
                                                });

      resetCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(40731),
                                                  Value = (byte) 255,
                                                  Description = OPS.K(40750)
                                                });

      command.AddCommandTemplateItem(resetCombobox);
      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// Get and set templates on Pid 4112. The set template uses a four-entry byte combobox.
    /// </summary>
    private static void AddPowerStateCommands(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate getCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(40829)),
                                Pid = 4112,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(40906),
                                Description = OPS.K(40937)
                              };

      library.AddCommandTemplate(getCommand);
      IRdmCommandTemplate setCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(40996)),
                                Pid = 4112,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(41073),
                                Description = OPS.K(41104)
                              };

      var powerStateCombobox = new RdmCommandTemplateItemByteCombobox(OPS.K(41163), OPS.K(41186));
      // The default of 255 matches the value of the last entry below, not the first. Every other
      // combobox with a default here points at its first or second entry.
      powerStateCombobox.Default = (byte) 255;
      // Values 0, 1 and 2 run consecutively, then the list jumps to 255. Any byte from 3 to 254
      // has no entry.
      powerStateCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(41269),
                                                  Value = (byte) 0x0,
                                                  Description = OPS.K(41286)
                                                });

      powerStateCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(41424),
                                                  Value = (byte) 01,
                                                  Description = OPS.K(41441)
                                                });

      powerStateCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(41663),
                                                  Value = (byte) 02,
                                                  Description = OPS.K(41678)
                                                });

      powerStateCombobox.AddCommandTemplateItemComboboxEntry(new RdmCommandTemplateByteItemComboboxEntry
                                                {
                                                  DisplayName = OPS.K(41882),
                                                  Value = (byte) 255,
                                                  Description = OPS.K(41895)
                                                });

      setCommand.AddCommandTemplateItem(powerStateCombobox);
      library.AddCommandTemplate(setCommand);
    }

    /// <summary>
    /// Get and set templates on Pid 4128. The set template takes one byte.
    /// </summary>
    private static void AddPerformSelfTestCommands(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate getCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(41940)),
                                Pid = 4128,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(42017),
                                Description = OPS.K(42060)
                              };

      library.AddCommandTemplate(getCommand);
      IRdmCommandTemplate setCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(42244)),
                                Pid = 4128,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(42321),
                                Description = OPS.K(42356)
                              };

      // The bounds 0 to 255 span the full byte range, so they reject nothing. No Default is
      // assigned.
      setCommand.AddCommandTemplateItem(new RdmCommandTemplateItemByteField
                               {
                                 DisplayName = OPS.K(42486),
                                 Description = OPS.K(42519),
                                 Min = (byte) 0,
                                 Max = (byte) 255
                               });

      library.AddCommandTemplate(setCommand);
    }

    /// <summary>
    /// A get template on Pid 4129. Its byte item shares display-name key 42486 with the self-test
    /// set item on Pid 4128 but has its own description key.
    /// </summary>
    private static void AddSelfTestDescriptionCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(42855)),
                                Pid = 4129,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(42932),
                                Description = OPS.K(42983)
                              };

      command.AddCommandTemplateItem(new RdmCommandTemplateItemByteField
                               {
                                 DisplayName = OPS.K(42486),
                                 Description = OPS.K(43131),
                                 Min = (byte) 0,
                                 Max = (byte) 255
                               });

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// Pid 4144 has a set template only. It has four unsigned 16-bit inputs.
    /// </summary>
    private static void AddCapturePresetCommand(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate command = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(43242)),
                                Pid = 4144,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(43319),
                                Description = OPS.K(43348)
                              };

      // The four UInt16 items are added one after another in this order. None of them has Min, Max
      // or Default assigned.
      command.AddCommandTemplateItem(new RdmCommandTemplateItemUInt16Field
                               {
                                 DisplayName = OPS.K(43429),
                                 Description = OPS.K(43454)
                               });

      command.AddCommandTemplateItem(new RdmCommandTemplateItemUInt16Field
                               {
                                 DisplayName = OPS.K(43525),
                                 Description = OPS.K(43550)
                               });

      command.AddCommandTemplateItem(new RdmCommandTemplateItemUInt16Field
                               {
                                 DisplayName = OPS.K(43629),
                                 Description = OPS.K(43658)
                               });

      command.AddCommandTemplateItem(new RdmCommandTemplateItemUInt16Field
                               {
                                 DisplayName = OPS.K(43755),
                                 Description = OPS.K(43774)
                               });

      library.AddCommandTemplate(command);
    }

    /// <summary>
    /// Get and set templates on Pid 4145. The set template takes a 16-bit value followed by a byte.
    /// </summary>
    private static void AddPresetPlaybackCommands(ref IRdmCommandTemplateLibrary library)
    {
      IRdmCommandTemplate getCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(44152)),
                                Pid = 4145,
                                CommandClass = RdmCommandClass.RdmGet,
                                DisplayName = OPS.K(44229),
                                Description = OPS.K(44268)
                              };

      library.AddCommandTemplate(getCommand);
      IRdmCommandTemplate setCommand = new RdmCommandTemplate
                              {
                                Version = 1,
                                Id = Guid.Parse(OPS.K(44319)),
                                Pid = 4145,
                                CommandClass = RdmCommandClass.RdmSet,
                                DisplayName = OPS.K(44396),
                                Description = OPS.K(44435)
                              };

      // The bounds 0 to 65535 are the full UInt16 range.
      setCommand.AddCommandTemplateItem(new RdmCommandTemplateItemUInt16Field
                               {
                                 DisplayName = OPS.K(44486),
                                 Description = OPS.K(44495),
                                 Min = (UInt16) 0,
                                 Max = (UInt16) 65535
                               });

      // This byte item is added after the 16-bit item, so it comes second in the set template's
      // item list. The bounds 0 to 255 again cover the full byte range.
      setCommand.AddCommandTemplateItem(new RdmCommandTemplateItemByteField
                               {
                                 DisplayName = OPS.K(44673),
                                 Description = OPS.K(44684),
                                 Min = (byte) 0,
                                 Max = (byte) 255
                               });

      library.AddCommandTemplate(setCommand);
    }

    /// <summary>
    /// Returns true only when no library was skipped for a duplicate Id. Example: if the reader
    /// returns libraries A and B, then A, B and the standard library are all registered and the
    /// result is true. If the reader returns two libraries with the same id, the first is kept, the
    /// second is logged and the result is false. A second call on the same instance finds every id
    /// it registered before and also returns false.
    /// </summary>
    public bool LoadPersistentLibraries()
    {
      // The reader's result must not be null and must accept Add, because the standard library is
      // appended to this same collection next.
      var libraries = _reader.ImportTemplateLibraries();

      // The standard library is appended after the stored ones, so stored libraries are registered
      // first. If a stored library carries the standard library's id, the stored one is kept and
      // the built-in one is logged and skipped as the duplicate. A fresh standard library instance
      // is built on every call.
      // The standard library's id is one of the assembly's hidden strings; where it can't be read,
      // the library can't be built and only the stored libraries are registered.
      try
      {
        // Add runs only if CreateStandardLibrary completes. If any Guid.Parse inside it throws,
        // nothing from the standard library is appended.
        libraries.Add(CreateStandardLibrary());
      }
      catch (FormatException exception)
      {
        // Only FormatException is caught here. Any other exception leaves the method before the
        // loop below runs, so no library from this call gets registered.
        _log.Error(exception.Message, exception);
      }
      // This counts duplicate ids only. A logged failure to build the standard library is not
      // added here, so the method can still return true without it.
      var errorCount = 0;
      // Libraries are visited in the collection's order, so when two libraries share an id, the
      // earlier one wins.
      foreach (var library in libraries)
      {
        // The check also covers ids registered by earlier calls, not only those in the current
        // collection.
        if (_libraries.ContainsKey(library.Id))
        {
          // The entry names the skipped library by display name and Id. The loop then continues,
          // so a duplicate does not stop later libraries from registering.
          _log.Error(string.Format(OPS.K(44886), OPS.K(45032), library.DisplayName, library.Id));
          errorCount++;
        }
        else
        {
          // Dictionary.Add would throw ArgumentException for an existing key. The ContainsKey test
          // above prevents that case.
          _libraries.Add(library.Id, library);
        }
      }

      // True only when errorCount stayed at zero, that is, when every library met in this call had
      // an id not yet registered.
      return 0 == errorCount;
    }

    /// <summary>
    /// Each access copies the dictionary's current values into a new List and wraps it. A returned
    /// list therefore does not change when later loads add libraries, and callers cannot add or
    /// remove entries through it. The library objects themselves are the same instances held in the
    /// dictionary, not copies. Dictionary enumeration order is not guaranteed to match insertion
    /// order.
    /// </summary>
    public IReadOnlyList<IRdmCommandTemplateLibrary> Libraries => new ReadOnlyCollection<IRdmCommandTemplateLibrary>(new List<IRdmCommandTemplateLibrary>(_libraries.Values));
  }
}
