/*
 * Shows one channel of an RGB-based output whose background takes the colour of its red, green and
 * blue part factors, with the A component set to the channel's current value. The colour is worked
 * out once in the constructor, and after that only its A component is refreshed, on each value
 * change.
 */
using System;
using Torverex.Devices.Contracts.Internal.Rendering;
using Torverex.OldRenderEngine.Effects.Engine.ColorEffects;
using Torverex.Scripting.Compatibility;
using Sympholight.ContentTab.Scenes.SceneEditorControl.Model;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel
{
    internal sealed class RgbXSceneChannel : EnhancedValueChannel<byte?>
    {
        private ProPhotoColor _multiplier;

        internal RgbXSceneChannel(int index, byte? value, RgbXColorChannelDefinition channelDefinition, ChannelValueConverter converter) : base(index, channelDefinition.ChannelType, value)
        {
            ChannelValueConverter = converter;

            // Factors are scaled so the largest becomes 255, e.g. 1, 0.5 and 0 give 255, 127 and
            // 0, because the byte cast truncates 127.5; a largest factor near zero gives black.
            float div = Math.Max(channelDefinition.RedPartFactor, Math.Max(channelDefinition.GreenPartFactor, channelDefinition.BluePartFactor));

            if (Math.Abs(div) < 0.001f)
            {
                _multiplier = ProPhotoColors.Black;
            }
            else
            {
                _multiplier = new ProPhotoColor((byte)((channelDefinition.RedPartFactor / div) * 255), (byte)((channelDefinition.GreenPartFactor / div) * 255), (byte)((channelDefinition.BluePartFactor / div) * 255), 255);
            }

            // When the multiplier equals ProPhotoColors.White, a fixed colour is used as the
            // target instead of the multiplier.
            if (_multiplier == ProPhotoColors.White)
            {
                TargetColor = new ProPhotoColor(255, 100, 60);
            }
            else
            {
                TargetColor = _multiplier;
            }

            // A null value gives an A component of 0.
            _multiplier.A = value.GetValueOrDefault();
            BackgroundColor = _multiplier;
        }

        protected override void OnValueChanged(byte? oldValue, byte? newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            _multiplier.A = newValue.GetValueOrDefault();
            BackgroundColor = _multiplier;
        }
    }
}
