/*
 * Binds a DALI device to four DaliChannel instances, one per scene slot, and moves scene
 * definitions between them and the device. CreateDefinition gathers the four channels' level, hue,
 * saturation and temperature into one DaliDeviceSceneDefinition, and SetDefinition splits a
 * definition back into per-channel values. UpdateSystemValue reads the definition stored on the
 * device as an attribute and assigns it to Value.
 */
using System;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Interfaces.Dali;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;
using Sympholight.ContentTab.Scenes.SceneEditorControl.Model;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel
{
    internal sealed class DaliDeviceModel : DeviceModel<DaliDeviceSceneDefinition>
    {
        public DaliDeviceModel(Model.DeviceModel parent, ChannelModel[] channels, DeviceModel<DaliDeviceSceneDefinition> memberDevice, IChannelValuesProvider channelValuesProvider) : base(parent, channels, memberDevice, channelValuesProvider)
        {
            // Exactly four channels are required, and this is checked before CreateDefinition
            // indexes slots 0 to 3; every channel must be a DaliChannel or the casts throw.
            if (Channels.Length != 4)
            {
                throw new ArgumentException();
            }

            Value = CreateDefinition();

            // The first channel's colour type decides the indicator for the whole device; any type
            // not listed falls back to the plain RGB indicator.
            DaliBallastColorType ballastColorType = ((DaliChannel)channels[0]).ColorType;

            switch (ballastColorType)
            {
                case DaliBallastColorType.Temperature:
                    Indicator = DeviceIndication.DaliTemperature;
                    break;
                case DaliBallastColorType.ExtendedTemperature:
                case DaliBallastColorType.ExtendedTemperatureAndCycleMethod:
                    Indicator = DeviceIndication.DaliTemperatureExtended;
                    break;
                case DaliBallastColorType.RgbGel:
                    Indicator = DeviceIndication.DaliRgbGel;
                    break;
                case DaliBallastColorType.HueSaturation:
                    Indicator = DeviceIndication.DaliRgbHs;
                    break;
                default:
                    Indicator = DeviceIndication.DaliRgb;
                    break;
            }
        }

        protected override DaliDeviceSceneDefinition CreateDefinition()
        {
            // Starts from four zero values, and each channel's value is then applied in turn to a
            // definition in its own slot.
            double[] tempArray = new double[4];

            var definition = new DaliDeviceSceneDefinition(tempArray.Length);

            for (int i = 0; i < tempArray.Length; i++)
            {
                DaliSceneValue value = ((DaliChannel)Channels[i]).ValueInternal;
                definition.SceneValues[i] = value.Value;
                definition.SceneHues[i] = value.Hue;
                definition.SceneSaturations[i] = value.Saturation;
                definition.SceneTemperatures[i] = value.Temperature;
            }

            return definition;
        }

        protected override bool SetDefinition(DaliDeviceSceneDefinition definition)
        {
            // Always reports success; each slot gets a fresh DaliSceneValue built from the
            // definition at that index, assigned to ValueInternal directly and bypassing the
            // Value, Hue, Saturation and Temperature setters.
            for (int i = 0; i < 4; i++)
            {
                ((DaliChannel)Channels[i]).ValueInternal = new DaliSceneValue(definition, i);
            }

            return true;
        }

        public override void UpdateSystemValue()
        {
            Value = ((IAttributedElement)MemberDevice.DeviceFunction.BusInterface.Device).GetAttributeValue<DaliDeviceSceneDefinition>(DaliBallastType.AttributeSceneDefinition);
        }
    }
}
