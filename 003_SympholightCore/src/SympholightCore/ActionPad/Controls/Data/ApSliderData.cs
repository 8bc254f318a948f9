/*
 * Holds the serializable settings of a slider control on top of its inherited rectangle data:
 * value range, step and initial value, an externally supplied value with a flag for it, an action
 * key, track gradients, thumb color, optional background and thumb images, and track width.
 * Orientation and shape enums are written by name through private string members. The Set methods
 * either build new ApMedia objects from library image items or fill a gradient or color, creating
 * the holder first when it is null.
 */
using System;
using System.Runtime.Serialization;
using Torverex.Content.MediaLibrary;
using Torverex.Scripting.Compatibility;
using Torverex.Content.ActionPad.Controls.ContentModel;

namespace Torverex.Content.ActionPad.Controls.Data
{
    [DataContract]
    public class ApSliderData : ApRectData
    {
        /// <summary>
        /// Only the two track gradients get defaults. ThumbColor, both media and ActionKey start
        /// null, and a loaded instance skips this constructor, so it gets no defaults at all.
        /// </summary>
        public ApSliderData()
        {
            this.TrackbarBackground = new ApGradient();
            this.TrackbarHighlight = new ApGradient();
        }

        /// <summary>
        /// Not serialized itself; its value travels through the private Orientation string below.
        /// </summary>
        ApSliderOrientationMode orientationMode;
        /// <summary>
        /// 方向
        /// </summary>
        public ApSliderOrientationMode OrientationMode
        {
            get { return orientationMode; }
            set { orientationMode = value; }
        }

        ApGradient trackbarBackground;
        /// <summary>
        /// スライダ背景
        /// </summary>
        [DataMember]
        public ApGradient TrackbarBackground
        {
            get { return trackbarBackground; }
            set { trackbarBackground = value; }
        }

        ApGradient trackbarHighlight;
        /// <summary>
        /// スライダハイライト
        /// </summary>
        [DataMember]
        public ApGradient TrackbarHighlight
        {
            get { return trackbarHighlight; }
            set { trackbarHighlight = value; }
        }

        String actionKey;
        /// <summary>
        /// 操作アクション
        /// </summary>
        [DataMember]
        public String ActionKey
        {
            get { return actionKey; }
            set { actionKey = value; }
        }

        double defaultValue;
        /// <summary>
        /// 初期値
        /// </summary>
        [DataMember]
        public double DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        double externalValue;
        /// <summary>
        /// 外部からの設定値 
        /// </summary>
        [DataMember]
        public double ExternalValue
        {
            get { return externalValue; }
            set { externalValue = value; }
        }

        bool lastValueFromExternal;
        /// <summary>
        /// 解放時に外部からの設定値を使用するか
        /// </summary>
        [DataMember]
        public bool LastValueFromExternal
        {
            get { return lastValueFromExternal; }
            set { lastValueFromExternal = value; }
        }

        /// <summary>
        /// MinValue, MaxValue and StepValue are stored as given. This class does not check them
        /// against each other or against DefaultValue.
        /// </summary>
        double minValue;
        /// <summary>
        /// 最小値
        /// </summary>
        [DataMember]
        public double MinValue
        {
            get { return minValue; }
            set { minValue = value; }
        }

        double maxValue;
        /// <summary>
        /// 最大値
        /// </summary>
        [DataMember]
        public double MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; }
        }

        double stepValue;
        /// <summary>
        /// 移動幅
        /// </summary>
        [DataMember]
        public double StepValue
        {
            get { return stepValue; }
            set { stepValue = value; }
        }

        ApMedia backgroundMedia;
        /// <summary>
        /// 背景画像
        /// </summary>
        [DataMember]
        public ApMedia BackgroundMedia
        {
            get { return backgroundMedia; }
            set { backgroundMedia = value; }
        }

        ApMedia thumbMedia;
        /// <summary>
        /// つまみ画像
        /// </summary>
        [DataMember]
        public ApMedia ThumbMedia
        {
            get { return thumbMedia; }
            set { thumbMedia = value; }
        }

        bool isTrackBarVisible;
        /// <summary>
        /// トラックバーを表示
        /// </summary>
        [DataMember]
        public bool IsTrackBarVisible
        {
            get { return isTrackBarVisible; }
            set { isTrackBarVisible = value; }
        }

        /// <summary>
        /// The getter writes the orientation member name, or null for an undefined value. The
        /// setter parses case-insensitively, so any letter case restores OrientationMode, while an
        /// unknown or null name throws.
        /// </summary>
        [DataMember]
        string Orientation
        {
            get { return Enum.GetName(typeof(ApSliderOrientationMode), OrientationMode); }
            set { OrientationMode = (ApSliderOrientationMode)Enum.Parse(typeof(ApSliderOrientationMode), (string)value, true); }
        }

        /// <summary>
        /// 背景画像のメディアの設定
        /// </summary>
        /// <param name="item">画像</param>
        public void SetBackgroundImage(Torverex.Contracts.Internal.Content.IMediaLibraryImageItemInternal item)
        {
            // Each call builds a new ApMedia, so the previous background media object is replaced
            // rather than updated.
            this.BackgroundMedia = new ApMedia(item);
        }

        /// <summary>
        /// つまみ画像の設定
        /// </summary>
        /// <param name="item">画像</param>
        public void SetThumbImage(Torverex.Contracts.Internal.Content.IMediaLibraryImageItemInternal item)
        {
            this.ThumbMedia = new ApMedia(item);
        }

        /// <summary>
        /// スライダ背景の設定
        /// </summary>
        /// <param name="gradient">スライダ背景のプロフォト Gradient</param>
        public void SetTrackbarBackground(ProPhotoGradient gradient)
        {
            // TrackbarBackground can be null after loading or an explicit set, so it is recreated
            // before the gradient is assigned. SetTrackbarHighlight below follows the same guard.
            if (this.TrackbarBackground == null)
            {
                this.TrackbarBackground = new ApGradient();
            }
            this.TrackbarBackground.Gradient = gradient;
        }

        /// <summary>
        /// スライダハイライトの設定
        /// </summary>
        /// <param name="gradient">スライダハイライトのプロフォト Gradient</param>
        public void SetTrackbarHighlight(ProPhotoGradient gradient)
        {
            if (this.TrackbarHighlight == null)
            {
                this.TrackbarHighlight = new ApGradient();
            }
            this.TrackbarHighlight.Gradient = gradient;
        }

        /// <summary>
        /// The shape of the track and thumb; written by its name.
        /// </summary>
        public ApSliderShapeMode ShapeMode { get; set; }

        /// <summary>
        /// Uses the same name-based scheme as Orientation, so ShapeMode is serialized only through
        /// this string.
        /// </summary>
        [DataMember]
        string Shape
        {
            get { return Enum.GetName(typeof(ApSliderShapeMode), ShapeMode); }
            set { ShapeMode = (ApSliderShapeMode)Enum.Parse(typeof(ApSliderShapeMode), value, true); }
        }

        /// <summary>
        /// The color of the thumb.
        /// </summary>
        [DataMember]
        public ApColor ThumbColor { get; set; }

        /// <summary>
        /// ThumbColor has no constructor default, so the first call creates the ApColor before
        /// setting its Color.
        /// </summary>
        public void SetThumbColor(ProPhotoColor color)
        {
            if (this.ThumbColor == null)
            {
                this.ThumbColor = new ApColor();
            }
            this.ThumbColor.Color = color;
        }

        /// <summary>
        /// The width of the track in pixels.
        /// </summary>
        [DataMember]
        public int TrackWidth { get; set; }
    }
}
