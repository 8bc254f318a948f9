namespace Sympholight.Main.GlobalModel.DesignTimeScenes.Implementation.Editing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Torverex.Content.Model;
    using Torverex.Devices.Contracts.Internal.Configuration;
    using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
    using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
    using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;
    using Torverex.Devices.Contracts.Internal.Rendering;
    using Torverex.Devices.Interfaces.Dali;
    using Torverex.OldRenderEngine.Dmx.Topology;
    using Torverex.OldRenderEngine.Effects.Engine.ColorEffects;
    using Torverex.OldRenderEngine.Rendering.Data;
    using Torverex.Scripting.Compatibility;
    using Sympholight.Commands;
    using Sympholight.ContentTab.Scenes.SceneEditorControl.Model;
    using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;
    using DevicesDali = Torverex.Devices.Interfaces.Dali;

    /// <summary>
    /// Creates scene label view models from scene models.
    /// </summary>
    internal sealed partial class SceneEditorElementProvider
    {
        /// <summary>
        /// Channel type for the alpha channel of an RGB color.
        /// </summary>
        internal static readonly ChannelType AlphaChannelType = new ChannelType("Alpha");

        /// <summary>
        /// The command manager.
        /// </summary>
        private readonly ICommandManager commandManager;

        /// <summary>
        /// Time-of-design scene content.
        /// </summary>
        private readonly DesignTimeContent content;

        /// <summary>
        /// Value conversion for alpha channel elements.
        /// </summary>
        private readonly IValueConversion alphaChannelConversion;

        /// <summary>
        /// Value conversion for DALI channel values.
        /// </summary>
        private readonly IValueConversion daliVer3PercentageConversion;

        /// <summary>
        /// Initializes a new instance of the <see cref="SceneEditorElementProvider"/> class.
        /// </summary>
        public SceneEditorElementProvider(
            ICommandManager commandManager,
            DesignTimeContent content)
        {
            this.commandManager = commandManager;
            this.content = content;
            this.daliVer3PercentageConversion = new DaliPercentageValueConverter();
            alphaChannelConversion = new VersionSafeValueConversion(DaliPercentageValueConverter.DaliSceneVersion.Version2);
        }

        /// <summary>
        /// Creates a view model for the specified standard scene model.
        /// </summary>
        /// <param name="model">Scene model.</param>
        /// <returns>The scene model together with its view model.</returns>
        public SceneEditorElement CreateViewModel(StandardSceneModel model)
        {
            _ = model.SceneWrapper.GetCloneForEdit(content);

            SceneEditPageViewModel viewModel = CreatePageViewModel(model);
            viewModel.IsDaliScene = false;

            return new SceneEditorElement(viewModel, model);
        }

        /// <summary>
        /// Creates a view model for the specified Dali scene model.
        /// </summary>
        /// <param name="model">Scene model.</param>
        /// <returns>The scene model together with its view model.</returns>
        public SceneEditorElement CreateViewModel(DaliSceneModel model)
        {
            SceneEditPageViewModel viewModel = CreatePageViewModel(model);
            viewModel.IsDaliScene = true;

            return new SceneEditorElement(viewModel, model);
        }

        private SceneEditPageViewModel CreatePageViewModel(SceneModel model)
        {
            // Categories are built from the device functions only when the scene has no devices;
            // otherwise the categories already on the model are used as they are.
            if (model.Devices.Count == 0)
            {
                // Create a tree that groups all devices by same device functions on the first side and by devices in a second level
                var systems = new Dictionary<IDeviceFunctionChannelDescriptor, DeviceTemplateGroup>();
                FillElementTree(model, systems);

                // Each entry is one function channel descriptor and becomes one category, so every
                // category holds functions of a single descriptor.
                foreach (var kvp in systems)
                {
                    DeviceTemplateGroup group = kvp.Value;
                    IDeviceFunctionChannelDescriptor key = kvp.Key;

                    var categoryContent = new List<DeviceModel>();
                    foreach (DeviceFunctionGroup elementList in group.Devices.Values)
                    {
                        // A device with several functions in this category gets a combined row
                        // built from all its functions and indices, followed by its sub-function
                        // rows, so the sub-rows follow their parent directly in the category list.
                        if (elementList.FunctionList.Count > 1)
                        {
                            var tmp = new DeviceModel(elementList.FunctionList.ToArray(), elementList.IndexList.ToArray(), model)
                            {
                                IsTouched = model.TouchedDevices.Contains(elementList.FunctionList[0]),
                            };
                            categoryContent.Add(tmp);
                            categoryContent.AddRange(tmp.SubFunctions);
                        }
                        else
                        {
                            // With exactly one function, the device gets a single row for that
                            // function and its scene index; FillElementTree never creates an empty
                            // group, so index 0 always exists.
                            var tmp = new DeviceModel(elementList.FunctionList[0], elementList.IndexList[0], model)
                            {
                                IsTouched = model.TouchedDevices.Contains(elementList.FunctionList[0]),
                            };
                            categoryContent.Add(tmp);
                        }
                    }

                    model.Categories.Add(new CategoryModel(categoryContent, key));
                }
            }

            // Iterate over the categories to create a label view model for each of them.
            var labels = new List<LabelViewModel>();
            // Categories whose descriptor is none of the four handled types get no label and do
            // not appear in the editor.
            foreach (CategoryModel category in model.Categories)
            {
                if (category.DeviceDescription is ColorDeviceFunctionDescriptor colorCategory)
                {
                    labels.Add(CreateColorLabelViewModel(model, colorCategory.ColorProfile, category.Devices));
                }
                else if (category.DeviceDescription is RgbwDeviceFunctionDescriptor rgbwCategory)
                {
                    labels.Add(CreateRgbwLabelViewModel(model, rgbwCategory.ColorProfile, category.Devices));
                }
                else if (category.DeviceDescription is IntensityDeviceFunctionDescriptor intensityCategory)
                {
                    labels.Add(CreateIntensityLabelViewModel(model, intensityCategory, category.Devices));
                }
                else if (category.DeviceDescription is DevicesDali.DaliBallastDeviceFunctionDescriptor daliCategory)
                {
                    LabelViewModel vm = CreateDaliLabelViewModel(model, daliCategory, category.Devices);
                    // The flag is set after creation, so the DALI label view model itself does not
                    // need to know its category type.
                    vm.IsDaliCategory = true;
                    labels.Add(vm);
                }
            }

            return new SceneEditPageViewModel(model, labels, this.commandManager, new DistributeAllCommand(AlphaChannelType, this.commandManager));
        }

        /// <summary>
        /// Fills the Dictionary that builds the first level of the Tree.
        /// Sorts all devices with its device functions on the first side by its DeviceTemplates.
        /// </summary>
        private static void FillElementTree(
            SceneModel model,
            Dictionary<IDeviceFunctionChannelDescriptor, DeviceTemplateGroup> deviceTemplateDic)
        {
            // adds each new template of a system to the systems list
            for (int i = 0, functionCount = model.DeviceFunctions.Count; i < functionCount; i++)
            {
                // The loop position i is recorded alongside the function, so it is the function's
                // index into the scene's value collection.
                IDeviceFunction function = model.DeviceFunctions[i];
                IDeviceFunctionChannelDescriptor templateCategory = function.Descriptor.FunctionChannelDescriptor;

                // sorts all devices with its devicefuncions by its template
                if (!deviceTemplateDic.TryGetValue(templateCategory, out DeviceTemplateGroup devices))
                {
                    devices = new DeviceTemplateGroup(new Dictionary<ISystemDevice, DeviceFunctionGroup>());
                    deviceTemplateDic.Add(templateCategory, devices);
                }

                // sorts all devices with its devices functions by its device
                ISystemDevice device = function.BusInterface.Device;
                // Devices are grouped per descriptor, so one physical device can appear in several
                // categories, once for each function channel descriptor it has.
                if (!devices.Devices.TryGetValue(device, out DeviceFunctionGroup deviceFunctions))
                {
                    deviceFunctions = new DeviceFunctionGroup(new List<IDeviceFunction>(), new List<int>());
                    devices.Devices.Add(device, deviceFunctions);
                }

                // FunctionList and IndexList are appended together and stay parallel: entry k of
                // one belongs to entry k of the other.
                deviceFunctions.FunctionList.Add(function);
                deviceFunctions.IndexList.Add(i);
            }
        }

        /// <summary>
        /// Determines whether the given <see cref="RgbXColorDefinition"/> specifies the use of the RGB+A color space.
        /// </summary>
        /// <param name="colorDefinition">Used color space.</param>
        /// <returns>Returns <c>true</c> if the color space is RGB+A, <c>false</c> otherwise.</returns>
        private static bool IsColorRgbaProfile(RgbXColorDefinition colorDefinition)
        {
            foreach (RgbXColorChannelDefinition channel in colorDefinition.Colors)
            {
                // Factors are compared with a tolerance of 1e-6 rather than exactly, because they
                // are floating point values.
                if (Math.Abs(channel.RedPartFactor - 1) < 1e-6)
                {
                    // This might be Red.
                    if (Math.Abs(channel.GreenPartFactor) < 1e-6 && Math.Abs(channel.BluePartFactor) < 1e-6)
                    {
                        // Red.
                        return true;
                    }
                }

                if (Math.Abs(channel.GreenPartFactor - 1) < 1e-6 && Math.Abs(channel.BluePartFactor) < 1e-6)
                {
                    // Green.
                    return true;
                }

                if (Math.Abs(channel.RedPartFactor) < 1e-6 && Math.Abs(channel.GreenPartFactor) < 1e-6 && Math.Abs(channel.BluePartFactor - 1) < 1e-6)
                {
                    // Blue.
                    return true;
                }

                if (Math.Abs(channel.RedPartFactor - 1) < 1e-6 && Math.Abs(channel.GreenPartFactor - 1) < 1e-6 && Math.Abs(channel.BluePartFactor - 1) < 1e-6)
                {
                    // White.
                    return true;
                }

                if (Math.Abs(channel.BluePartFactor) < 1e-6 && Math.Abs(channel.BluePartFactor - 1) < 1e-6)
                {
                    // Amber.
                    return true;
                }

                // Any else channel, e.g. for orange.
            }

            // Returns false only when no channel matches any of the checks, including when Colors
            // is empty.
            return false;
        }

        /// <summary>
        /// Creates the data set to initialize a scene editor slider.
        /// </summary>
        /// <param name="deviceModel">Model describing the device.</param>
        /// <param name="channelDefinition">Color definition of the device.</param>
        /// <returns>Returns a channel setting collection.</returns>
        private List<VirtualChannel> CreateColorVirtualChannels(DeviceModel deviceModel, RgbXColorDefinition channelDefinition)
        {
            List<VirtualChannel> retVal;
            // Group rows start with null values, shown as undetermined, while single rows start
            // with concrete values.
            if (deviceModel.IsGroupElement)
            {
                retVal = channelDefinition.Colors
                    .Select(this.CreateColorRowElement)
                    .ToList();

                // The alpha channel is appended after the colour channels, so its channel index
                // equals the number of colours. For example, four colours give colour channels 0
                // to 3 and alpha channel 4.
                retVal.Add(new PhysicalChannelFloatAdapter<byte?>(channelDefinition.Colors.Length, AlphaChannelType, null, this.alphaChannelConversion));
            }
            else
            {
                retVal = channelDefinition.Colors
                    .Select(this.CreateColorVmElement)
                    .ToList();

                // A single device starts with alpha at 255, the top of the byte range.
                retVal.Add(new PhysicalChannelFloatAdapter<byte>(channelDefinition.Colors.Length, AlphaChannelType, 255, this.alphaChannelConversion));
            }

            return retVal;
        }

        /// <summary>
        /// Creates the data set to initialize a scene editor slider.
        /// </summary>
        /// <param name="model">Scene model.</param>
        /// <param name="intensityCategory">Category of the device.</param>
        /// <param name="backingModel">Models describing the devices.</param>
        /// <returns>Returns a label view model.</returns>
        private LabelViewModel CreateIntensityLabelViewModel(SceneModel model, IntensityDeviceFunctionDescriptor intensityCategory, IEnumerable<DeviceModel> backingModel)
        {
            // Force load.
            CollectionPropertyValue<HdrIntensity> intensitiesProperty = model.SceneWrapper
                .GetCloneForEdit(this.content)
                .FindPropertyByIdentifier(SceneModel.GetValueIdentifier())
                .Value as CollectionPropertyValue<HdrIntensity>
                ?? throw new InvalidOperationException("Got incompatible collection from property value.");

            // deviceElement holds the most recent group row, so the sub-function rows that follow
            // it are linked to that group.
            IntensityElementViewModel? deviceElement = null;
            var labelElements = new List<ILabelElementViewModel>();
            foreach (DeviceModel config in backingModel)
            {
                if (this.CreateIntensityVirtualChannels(intensityCategory, config, intensitiesProperty, out VirtualChannel[]? virtualChannel, out int[] targetIndices))
                {
                    // A new group or a single device ends the previous group. That group is
                    // reflected before the reference is cleared, so it picks up the values of all
                    // its sub-rows.
                    if (config.IsGroupElement || config.IsSingleElement)
                    {
                        deviceElement?.Reflect();
                        deviceElement = null;
                    }

                    var vm = new IntensityElementViewModel(config, virtualChannel, deviceElement, new DistributeCommand(AlphaChannelType, model, this.commandManager));

                    labelElements.Add(vm);
                    if (config.IsGroupElement)
                    {
                        deviceElement = vm;
                    }
                }
            }

            // The last group has no following row to close it, so it is reflected here.
            deviceElement?.Reflect();
            return new LabelViewModel(labelElements, new LabelValueConversion<HdrIntensity>(this.commandManager, model), false);
        }

        /// <summary>
        /// Creates the data set to initialize a scene editor slider.
        /// </summary>
        /// <param name="intensityCategory">Category of the device.</param>
        /// <param name="config">Model describing the device.</param>
        /// <param name="intensitiesProperty">Property containing the intensity values.</param>
        /// <param name="virtualChannel">Out: The channel settings of the device.</param>
        /// <param name="targetIndices">Out: The indices of the values to access.</param>
        /// <returns>Returns <c>true</c> if the device should be presented as configured, <c>false</c> if the category should be ignored.</returns>
        private bool CreateIntensityVirtualChannels(
            IntensityDeviceFunctionDescriptor intensityCategory,
            DeviceModel config,
            CollectionPropertyValue<HdrIntensity> intensitiesProperty,
            out VirtualChannel[]? virtualChannel,
            out int[] targetIndices)
        {
            targetIndices = config.TargetIndices;
            if (config.IsGroupElement)
            {
                // Group rows rely on targetIndices[0] being a valid index. Only the later indices
                // are checked for -1.
                HdrIntensity intensity = intensitiesProperty.Elements[targetIndices[0]];
                bool sameColorOnly = true;
                for (int i = 1; i < targetIndices.Length; i++)
                {
                    // A missing index or any differing intensity makes the group mixed, and both
                    // sliders then start as null.
                    if (targetIndices[i] == -1 || intensitiesProperty.Elements[targetIndices[i]] != intensity)
                    {
                        sameColorOnly = false;
                        break;
                    }
                }

                if (sameColorOnly)
                {
                    virtualChannel = new VirtualChannel[]
                    {
                        new PhysicalChannelFloatAdapter<byte?>(0, intensityCategory.IntensityChannel, (byte)(Math.Min(1.0, intensity.I) * 255), this.alphaChannelConversion),
                        new PhysicalChannelFloatAdapter<byte?>(1, AlphaChannelType, (byte)(Math.Min(1.0, intensity.A) * 255), this.alphaChannelConversion),
                    };
                }
                else
                {
                    virtualChannel = new VirtualChannel[]
                    {
                        new PhysicalChannelFloatAdapter<byte?>(0, intensityCategory.IntensityChannel, null, this.alphaChannelConversion),
                        new PhysicalChannelFloatAdapter<byte?>(1, AlphaChannelType, null, this.alphaChannelConversion),
                    };
                }
            }
            else if (targetIndices[0] >= 0)
            {
                HdrIntensity intensity = intensitiesProperty.Elements[targetIndices[0]];
                virtualChannel = new VirtualChannel[]
                {
                    new PhysicalChannelFloatAdapter<byte>(0, intensityCategory.IntensityChannel, (byte)(Math.Min(1.0, intensity.I) * 255), this.alphaChannelConversion),
                    new PhysicalChannelFloatAdapter<byte>(1, AlphaChannelType, (byte)(Math.Min(1.0, intensity.A) * 255), this.alphaChannelConversion),
                };
            }
            else
            {
                virtualChannel = null;

                // Ignore this device.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates the RGBW controlled label view model.
        /// </summary>
        /// <param name="model">The model on which the view model is based.</param>
        /// <param name="colorProfile">Color profile of the device to be used.</param>
        /// <param name="deviceModels">
        /// Selected devices for this category.
        /// May contain multiple models referring to the same device, but with different parts of a multi-component color.
        /// These models are expected to appear consecutively in the collection.
        /// </param>
        private LabelViewModel CreateRgbwLabelViewModel(SceneModel model, ColorProfile colorProfile, IEnumerable<DeviceModel> deviceModels)
        {
            RgbXColorDefinition colorDefinition = ColorDefaults.GetColorDefinition(colorProfile);

            // Force load.
            CollectionPropertyValue<RgbwColor> colorsProperty = model.SceneWrapper.GetCloneForEdit(this.content)
                .FindPropertyByIdentifier(SceneModel.GetValueIdentifier())
                .Value as CollectionPropertyValue<RgbwColor>
                ?? throw new InvalidOperationException("Got incompatible collection from property value.");

            RgbwElementViewModel? deviceElement = null;

            var labelElements = new List<ILabelElementViewModel>();
            foreach (DeviceModel config in deviceModels)
            {
                List<VirtualChannel> virtualChannel = this.CreateColorVirtualChannels(config, colorDefinition);
                int[] targetIndices = config.TargetIndices;

                RgbwColor color;
                if (config.IsGroupElement)
                {
                    // A group starts from its first member's colour. Any component that differs
                    // from it by more than 0.0001 is set to -1, which marks that component as
                    // mixed.
                    color = colorsProperty.Elements[targetIndices[0]];
                    for (int i = 1; i < targetIndices.Length; i++)
                    {
                        // Unlike the intensity path, group indices are not checked for -1 or
                        // against the collection size here.
                        RgbwColor otherColor = colorsProperty.Elements[targetIndices[i]];
                        if (Math.Abs(otherColor.R - color.R) > 0.0001f)
                        {
                            color.R = -1;
                        }

                        if (Math.Abs(otherColor.G - color.G) > 0.0001f)
                        {
                            color.G = -1;
                        }

                        if (Math.Abs(otherColor.B - color.B) > 0.0001f)
                        {
                            color.B = -1;
                        }

                        if (Math.Abs(otherColor.W - color.W) > 0.0001f)
                        {
                            color.W = -1;
                        }

                        if (Math.Abs(otherColor.A - color.A) > 0.0001f)
                        {
                            color.A = -1;
                        }
                    }
                }
                else
                {
                    int targetIndex = targetIndices[0];
                    // Single rows whose index is negative or past the end of the collection are
                    // skipped without a view model.
                    if (targetIndex < 0 || targetIndex >= colorsProperty.Elements.Count)
                    {
                        continue;
                    }

                    color = colorsProperty.Elements[targetIndex];
                }

                // Unlike the intensity path, the previous group is not reflected when it is closed
                // here.
                if (config.IsGroupElement || config.IsSingleElement)
                {
                    deviceElement = null;
                }

                var vm = new RgbwElementViewModel(config, virtualChannel.ToArray(), deviceElement, new DistributeCommand(AlphaChannelType, model, this.commandManager))
                {
                    Value = color,
                };

                labelElements.Add(vm);
                if (config.IsGroupElement)
                {
                    deviceElement = vm;
                }
            }

            return new LabelViewModel(labelElements, new LabelValueConversion<RgbwColor>(this.commandManager, model), false)
            {
                UseColorConversion = false,
            };
        }

        private VirtualChannel CreateColorRowElement(RgbXColorChannelDefinition channelDefinition, int virtualChannel)
        {
            return new ColorRowViewModel(virtualChannel, null, channelDefinition, this.alphaChannelConversion);
        }

        /// <summary>
        /// Creates the data set to initialize a scene editor slider.
        /// </summary>
        /// <param name="channelDefinition">The Channel Definition.</param>
        /// <param name="virtualChannel">Virtual Channel Identifier.</param>
        /// <returns>Create Channel Factories.</returns>
        private VirtualChannel CreateColorVmElement(RgbXColorChannelDefinition channelDefinition, int virtualChannel)
        {
            return new ColorViewModel(virtualChannel, (byte)0, channelDefinition, this.alphaChannelConversion);
        }

        /// <summary>
        /// Creates the data set to initialize a scene editor slider.
        /// </summary>
        /// <param name="model">Scene model.</param>
        /// <param name="daliCategory">Category of the device.</param>
        /// <param name="backingModel">Models describing the devices.</param>
        /// <returns>View model.</returns>
        private LabelViewModel CreateDaliLabelViewModel(
            SceneModel model,
            DevicesDali.DaliBallastDeviceFunctionDescriptor daliCategory,
            IEnumerable<DeviceModel> backingModel)
        {
            var labelElements = new List<ILabelElementViewModel>();
            DaliDeviceViewModel? deviceElement = null;

            foreach (DeviceModel config in backingModel)
            {
                // A negative first index means the device has no value in the scene, so no row is
                // created for it.
                if (config.TargetIndices[0] < 0)
                {
                    continue;
                }

                ISystemDevice device = config.DeviceFunction.BusInterface.Device;
                DevicesDali.DaliDeviceSceneDefinition daliSceneDefinition = device.GetAttributeValue(DevicesDali.DaliBallastType.AttributeSceneDefinition);

                // A device without scene values is given a fresh definition of 16 entries, and it
                // is written back to the device attribute. Building the editor can therefore
                // change device data.
                if (daliSceneDefinition.SceneValues == null)
                {
                    daliSceneDefinition = new DevicesDali.DaliDeviceSceneDefinition(16);
                    device.SetAttributeValue(DevicesDali.DaliBallastType.AttributeSceneDefinition, daliSceneDefinition);
                }

                // The two channels share the intensity channel type. They differ only in the scene
                // value index, 0 or 1, inside the device's scene definition.
                DaliBallastColorType colorType = DevicesDali.DaliBallastColorConvert.ConvertToDaliBallastColorType(device.GetAttributeValue(DevicesDali.DaliBallastType.AttributeColorType));

                VirtualChannel[] virtualChannel = new VirtualChannel[]
                {
                    new DaliVirtualChannelFloatAdapter(0, daliCategory.IntensityChannel, new DaliSceneValue(daliSceneDefinition, 0), colorType, this.daliVer3PercentageConversion),
                    new DaliVirtualChannelFloatAdapter(1, daliCategory.IntensityChannel, new DaliSceneValue(daliSceneDefinition, 1), colorType, this.daliVer3PercentageConversion),
                };

                if (config.IsGroupElement || config.IsSingleElement)
                {
                    deviceElement = null;
                }

                var vm = new DaliDeviceViewModel(config, virtualChannel, deviceElement, new DistributeCommand(AlphaChannelType, model, this.commandManager));

                labelElements.Add(vm);
                if (config.IsGroupElement)
                {
                    deviceElement = vm;
                }
            }

            return new LabelViewModel(labelElements, new DaliLabelValueConversion(this.commandManager, model), false);
        }

        /// <summary>
        /// Devices of one device template, keyed by device.
        /// </summary>
        private struct DeviceTemplateGroup
        {
            /// <summary>
            /// The device functions of each device.
            /// </summary>
            public readonly Dictionary<ISystemDevice, DeviceFunctionGroup> Devices;

            public DeviceTemplateGroup(Dictionary<ISystemDevice, DeviceFunctionGroup> devices)
            {
                this.Devices = devices;
            }
        }

        /// <summary>
        /// Device functions of one device together with their indices in the scene.
        /// </summary>
        private struct DeviceFunctionGroup
        {
            /// <summary>
            /// The device functions.
            /// </summary>
            public readonly List<IDeviceFunction> FunctionList;

            /// <summary>
            /// The indices of the device functions in the scene.
            /// </summary>
            public readonly List<int> IndexList;

            public DeviceFunctionGroup(List<IDeviceFunction> functionList, List<int> indexList)
            {
                this.FunctionList = functionList;
                this.IndexList = indexList;
            }
        }
    }
}
