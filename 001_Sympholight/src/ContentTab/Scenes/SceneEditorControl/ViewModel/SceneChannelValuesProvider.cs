using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Sympholight.Commands;
using Sympholight.Studio;
using Torverex.Content.Model;
using Torverex.Content.Model.Scenes;
using Torverex.Devices.Contracts.Internal.Rendering;
using Torverex.OldRenderEngine.Effects.Engine.ColorEffects;
using Torverex.OldRenderEngine.Rendering.Data;
using Torverex.Scripting.Compatibility;
using Sympholight.ContentTab.Scenes.SceneEditorControl.Model;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel
{
    /// <summary>
    /// The channels of a scene's devices over the values of the scene's edit copy: red, green and
    /// blue for a colour scene, with white for an RGBW scene, one intensity channel for an
    /// intensity scene (0 to 255 each); a DALI group's devices get none here. A value set on a
    /// channel goes to the same channel of the given devices in the edit copy and makes their value
    /// active (the scene adapter's active values have the last part 1), as one undoable step (the
    /// devices listed are the scene's touched ones; touching and untouching are commands of their
    /// own); a value typed or stepped on a channel is set so. The shown values follow the edit copy
    /// when a change is undone or redone.
    /// </summary>
    internal sealed class SceneChannelValuesProvider : IChannelValuesProvider, IDisposable
    {
        private static readonly ChannelType IntensityChannel = new ChannelType("Intensity");
        private static readonly RgbXColorChannelDefinition[] ColorChannels =
        {
            new RgbXColorChannelDefinition(ColorDefaults.DefaultChannelsRed, 1f, 0f, 0f),
            new RgbXColorChannelDefinition(ColorDefaults.DefaultChannelsGreen, 0f, 1f, 0f),
            new RgbXColorChannelDefinition(ColorDefaults.DefaultChannelsBlue, 0f, 0f, 1f),
            new RgbXColorChannelDefinition(ColorDefaults.DefaultChannelsWhite, 1f, 1f, 1f),
        };

        private readonly SceneModelBase _scene;
        private readonly ICommandManager _commandManager;
        private readonly List<DeviceModel> _devices = new List<DeviceModel>();

        public SceneChannelValuesProvider(SceneModelBase scene, ICommandManager commandManager)
        {
            _scene = scene;
            _commandManager = commandManager;
            _scene.PreviewContentChanged += OnPreviewContentChanged;
        }

        /// <summary>Gives each device (and each function of a device grouping several) its channels with its values in the scene.</summary>
        public void AddChannels(IEnumerable<DeviceModel> devices)
        {
            DesignTimeProperty values = GetValues();
            int count = values?.Value is CollectionPropertyValue<RgbwColor> ? 4
                : values?.Value is CollectionPropertyValue<ProPhotoColor> ? 3
                : values?.Value is CollectionPropertyValue<HdrIntensity> ? 1 : 0;
            foreach (DeviceModel device in devices.SelectMany(d => new[] { d }.Concat(d.SubDevices)))
            {
                _devices.Add(device);
                object value = ElementAt(values, device.TargetIndex);
                device.Channels = Enumerable.Range(0, count).Select(i => (ChannelModel)new RgbXSceneChannel(i, ToByte(value, i),
                    count == 1 ? new RgbXColorChannelDefinition(IntensityChannel, 1f, 1f, 1f) : ColorChannels[i], new HexValueConverter(255))).ToArray();
                foreach (ChannelModel channel in device.Channels)
                {
                    channel.ChannelValueChanged += OnChannelValueChanged;
                }
            }
        }

        public void Dispose()
        {
            _scene.PreviewContentChanged -= OnPreviewContentChanged;
        }

        public void SetValue(ChannelModel channel, int value, List<ChannelModel> channels)
        {
            SetValue(channel, (byte)Math.Max(0, Math.Min(255, value)), channels);
        }

        public void SetValue(ChannelModel channel, byte value, List<ChannelModel> channels)
        {
            DesignTimeProperty values = GetValues();
            if (values?.Value == null)
            {
                return;
            }

            IList elements = (IList)values.Value.GetType().GetProperty(nameof(CollectionPropertyValue<int>.Elements)).GetValue(values.Value);
            Type elementType = elements.GetType().GetGenericArguments()[0];
            List<ChannelModel> targets = channels.Contains(channel) ? channels : channels.Concat(new[] { channel }).ToList();
            var indices = new List<int>();
            var newValues = new List<object>();
            foreach (ChannelModel target in targets)
            {
                // A device grouping several functions sets the value of each of them.
                foreach (int index in target.Parent.TargetIndices.Where(i => i >= 0 && i < elements.Count))
                {
                    int k = indices.IndexOf(index);
                    if (k < 0)
                    {
                        indices.Add(index);
                        newValues.Add(WithByte(elements[index], target.Index, value));
                    }
                    else
                    {
                        newValues[k] = WithByte(newValues[k], target.Index, value);
                    }
                }
            }

            // The change of the edit copy is one undoable step.
            GetType().GetMethod(nameof(RecordValues), BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(elementType)
                .Invoke(this, new object[] { indices, newValues, channel.Type });
        }

        private void RecordValues<T>(List<int> indices, List<object> newValues, ChannelType channelType)
        {
            _commandManager.RecordCommand(new ModifyCollectionCommand<T>(_scene, indices, newValues.Cast<T>().ToList(), channelType));
        }

        /// <summary>
        /// The values at the given indices changed (set, undone or redone): the channels of the
        /// devices showing them follow.
        /// </summary>
        private void OnPreviewContentChanged(object sender, List<int> indices)
        {
            DesignTimeProperty values = GetValues();
            foreach (DeviceModel device in _devices.Where(d => indices.Contains(d.TargetIndex)))
            {
                object value = ElementAt(values, device.TargetIndex);
                foreach (EnhancedValueChannel<byte?> channel in device.Channels.OfType<EnhancedValueChannel<byte?>>())
                {
                    channel.ValueInternal = ToByte(value, channel.Index);
                }
            }
        }

        /// <summary>
        /// A value typed or stepped on a channel goes to the same channel of the selected devices
        /// of its category.
        /// </summary>
        private static void OnChannelValueChanged(object sender, ChannelValueChangedEventArgs e)
        {
            if (sender is ChannelModel channel && e is EnhancedValueChangedEventArgs<byte?> change && change.NewValue.HasValue)
            {
                channel.Parent.ParentCategory?.SetChannelValue(channel, change.NewValue.Value);
            }
        }

        private DesignTimeProperty GetValues()
        {
            return _scene.Scene?.GetCloneForEdit(_scene.PreviewContent).FindPropertyByIdentifier(SceneEffectTypes.ElementsProperty);
        }

        private static object ElementAt(DesignTimeProperty values, int index)
        {
            IEnumerable elements = values?.Value as IEnumerable;
            return index < 0 || elements == null ? null : elements.Cast<object>().Skip(index).FirstOrDefault();
        }

        private static byte? ToByte(object value, int channel)
        {
            float? part = value is ProPhotoColor c ? new[] { c.R, c.G, c.B }[channel]
                : value is RgbwColor w ? new[] { w.R, w.G, w.B, w.W }[channel]
                : value is HdrIntensity h ? h.I : (float?)null;
            return part.HasValue ? (byte?)Math.Round(Math.Max(0f, Math.Min(1f, part.Value)) * 255) : null;
        }

        private static object WithByte(object value, int channel, byte b)
        {
            float part = b / 255f;
            switch (value)
            {
                case ProPhotoColor c:
                    return new ProPhotoColor(channel == 0 ? part : c.R, channel == 1 ? part : c.G, channel == 2 ? part : c.B, 1f);
                case RgbwColor w:
                    return new RgbwColor(channel == 0 ? part : w.R, channel == 1 ? part : w.G, channel == 2 ? part : w.B, channel == 3 ? part : w.W, 1f);
                case HdrIntensity _:
                    return new HdrIntensity(part, 1f);
                default:
                    return value;
            }
        }
    }
}
