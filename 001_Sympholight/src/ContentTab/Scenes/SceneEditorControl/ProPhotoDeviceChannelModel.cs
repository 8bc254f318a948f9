/*
 * Defines a byte-valued channel for colour devices whose editor swatch shows the channel's colour
 * mix. The hue comes from the channel definition's red, green and blue part factors, and the alpha
 * follows the channel value. Each value change first runs the base history and notification, then
 * refreshes BackgroundColor so the swatch stays in step with the value.
 */
using Sympholight.Annotations;
using Torverex.OldRenderEngine.Effects.Engine.ColorEffects;
using Torverex.Scripting.Compatibility;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl
{
    internal sealed class ProPhotoDeviceChannelModel : DeviceChannelModel<byte>
    {
        #region Private Fields

        private ProPhotoColor _backgroundColorInternal;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Uses the base constructor that takes no converter, so the converter is set here; without
        /// it the inherited Value getter would have none to call.
        /// </summary>
        internal ProPhotoDeviceChannelModel([ItemNotNull] int displayElementIndex, byte value, [NotNull] RgbXColorChannelDefinition channelDefinition, [NotNull] IChannelValueConverter converter) :
                    base(displayElementIndex, channelDefinition.ChannelType, value)
        {
            ChannelValueConverter = converter;
            // The factors are scaled so the largest becomes 255. With factors 0.5, 0.25 and 0, max
            // is 0.5, giving R = 255, G = 0.5 × 255 = 127.5 truncated to 127, and B = 0.
            float max = System.Math.Max(channelDefinition.RedPartFactor, System.Math.Max(channelDefinition.GreenPartFactor, channelDefinition.BluePartFactor));
            // A maximum near zero would make the division blow up, so such a channel falls back to
            // black.
            if (System.Math.Abs(max) < 0.00001)
            {
                _backgroundColorInternal = ProPhotoColors.Black;
            }
            else
            {
                _backgroundColorInternal = new ProPhotoColor((byte)((channelDefinition.RedPartFactor / max) * 255.0f), (byte)((channelDefinition.GreenPartFactor / max) * 255.0f), (byte)((channelDefinition.BluePartFactor / max) * 255.0f), 255);
            }

            //we do not want to have white as the color in the editor so stick with a red to make editing possible
            if (_backgroundColorInternal == ProPhotoColors.White)
            {
                TargetColor = new ProPhotoColor(222, 0, 0);
            }
            else
            {
                TargetColor = _backgroundColorInternal;
            }

            // Alpha carries the channel level, so a value of 0 makes the swatch transparent and
            // 255 makes it opaque.
            _backgroundColorInternal.A = value;
            BackgroundColor = _backgroundColorInternal;
        }

        #endregion Constructors

        #region Protected Methods

        protected override void OnValueChanged(byte oldValue, byte newValue)
        {
            // The base call runs first so the history item and change event come before the swatch
            // alpha is updated.
            base.OnValueChanged(oldValue, newValue);
            _backgroundColorInternal.A = newValue;
            BackgroundColor = _backgroundColorInternal;
        }

        #endregion Protected Methods
    }
}
