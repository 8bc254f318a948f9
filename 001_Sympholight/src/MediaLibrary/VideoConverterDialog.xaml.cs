/*
 * Shows a window where the user picks a target resolution and bitrate for a video conversion,
 * either from fixed presets or as custom values. The constructor seeds the bound properties. It
 * then runs both combo box handlers once, so the preset values and the enabled state of the edit
 * boxes match the starting choices. Each handler writes width, height or bitrate through property
 * setters that raise PropertyChanged for bindings. The OK button records the decision in
 * IsDoConvert before closing.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Torverex.Dali.Annotations;
using ActiproSoftware.Windows;
using System.Windows;


namespace Sympholight.MediaLibrary
{
    /// <summary>
    /// Interaktionslogik für VideoConverterDialog.xaml
    /// </summary>
    public partial class VideoConverterDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Set to true only by the OK button; closing through Abort or any other way leaves it
        /// false, so it tells whether the user confirmed the conversion.
        /// </summary>
        public bool IsDoConvert;
        #region ViewModel Variablen
        private DefaultVideoResolutions _defaultVideoResolution;
        private DefaultVideoBitrates _defaultVideoBitrate;

        private int _videoWidth;
        private int _videoHeight;
        private int _videoBitrateKbit;
        #endregion

        /// <summary>
        /// The incoming width, height and bitrate survive only where the chosen preset keeps them.
        /// Resolution Custom keeps width and height, and bitrate Auto keeps the bitrate. Bitrate
        /// Custom replaces the bitrate with 5000, and every other preset overwrites it.
        /// </summary>
        public VideoConverterDialog(DefaultVideoResolutions defaultVideoResolution, DefaultVideoBitrates defaultVideoBitrate, int videoWidth, int videoHeight, int videoBitrateKbit)
        {
            InitializeComponent();

            VideoWidth = videoWidth;
            VideoHeight = videoHeight;
            VideoBitrateKBit = videoBitrateKbit;
            DefaultVideoResolution = defaultVideoResolution;
            DefaultVideoBitrate = defaultVideoBitrate;
            // Old and new values are both the passed-in choice, and the handlers read only
            // NewValue. For example, Preset640x360 overwrites the passed size with 640 by 360 and
            // disables the size boxes.
            DefaultResolutionComboBox_OnValueChanged(this, new PropertyChangedRoutedEventArgs<Enum>(DefaultVideoResolution, defaultVideoResolution));
            DefaultBitrateComboBox_OnValueChanged(this, new PropertyChangedRoutedEventArgs<Enum>(DefaultVideoBitrate, defaultVideoBitrate));
        }


        /// <summary>
        /// Each setter here raises PropertyChanged on every assignment, even when the value does
        /// not change.
        /// </summary>
        public int VideoWidth
        {
            get => _videoWidth;
            set
            {
                _videoWidth = value;
                OnPropertyChanged();
            }
        }
        public int VideoHeight
        {
            get => _videoHeight;
            set
            {
                _videoHeight = value;
                OnPropertyChanged();
            }
        }

        public DefaultVideoResolutions DefaultVideoResolution
        {
            get => _defaultVideoResolution;
            set
            {
                _defaultVideoResolution = value;
                OnPropertyChanged();
            }
        }

        public int VideoBitrateKBit
        {
            get => _videoBitrateKbit;
            set
            {
                _videoBitrateKbit = value;
                OnPropertyChanged();
            }
        }

        public DefaultVideoBitrates DefaultVideoBitrate
        {
            get => _defaultVideoBitrate;
            set
            {
                _defaultVideoBitrate = value;
                OnPropertyChanged();
            }
        }


        private void OkBtn_OnClick(object sender, RoutedEventArgs e)
        {
            IsDoConvert = true;
            Close();
        }

        private void AbortBtn_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #region ViewModel Part

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills in the calling property's name, so each setter notifies for
            // itself; nothing is raised when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// Maps the chosen resolution to width and height. Custom leaves the current numbers and
        /// unlocks both edit boxes, while every preset writes its size and locks them.
        /// </summary>
        private void DefaultResolutionComboBox_OnValueChanged(object sender, PropertyChangedRoutedEventArgs<Enum> e)
        {
            switch ((DefaultVideoResolutions) e.NewValue)
            {
                case DefaultVideoResolutions.Custom:
                    SetCustomSizeEdits(true);
                    break;
                case DefaultVideoResolutions.Preset320x180:
                    VideoWidth = 320;
                    VideoHeight = 180;
                    SetCustomSizeEdits(false);
                    break;
                case DefaultVideoResolutions.Preset640x360:
                    VideoWidth = 640;
                    VideoHeight = 360;
                    SetCustomSizeEdits(false);
                    break;
                case DefaultVideoResolutions.Preset1280x720:
                    VideoWidth = 1280;
                    VideoHeight = 720;
                    SetCustomSizeEdits(false);
                    break;
                case DefaultVideoResolutions.Preset1920x1080:
                    VideoWidth = 1920;
                    VideoHeight = 1080;
                    SetCustomSizeEdits(false);
                    break;
                default:
                    // Any value not listed above raises an exception instead of being ignored.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void SetCustomSizeEdits(bool isCustom)
        {
            // If the handler runs before the edit boxes exist, only the enabling step is skipped,
            // because the caller has already set width and height.
            if (VideoWidthEditBox == null || VideoHeightEditBox == null)
                return;

            VideoWidthEditBox.IsEnabled = isCustom;
            VideoHeightEditBox.IsEnabled = isCustom;
        }

        private void DefaultBitrateComboBox_OnValueChanged(object sender, PropertyChangedRoutedEventArgs<Enum> e)
        {
            // Unlike the resolution handler, this early return also skips the bitrate assignment,
            // so a null edit box leaves the property at its previous value.
            if (VideoBitrateKBitEditBox == null)
                return;
            switch ((DefaultVideoBitrates) e.NewValue)
            {
                case DefaultVideoBitrates.Custom:
                    VideoBitrateKBitEditBox.IsEnabled = true;
                    // Switching to Custom resets the value to 5000 as a starting point rather than
                    // keeping the previous bitrate.
                    VideoBitrateKBit = 5000;
                    break;
                // Auto locks the edit box and leaves the current bitrate as it is.
                case DefaultVideoBitrates.Auto:
                    VideoBitrateKBitEditBox.IsEnabled = false;
                    break;
                // Preset cases are not in numeric order; each locks the box and writes its own
                // kbit value, e.g. Preset3000KBit gives 3000.
                case DefaultVideoBitrates.Preset100KBit:
                    VideoBitrateKBitEditBox.IsEnabled = false;
                    VideoBitrateKBit = 100;
                    break;
                case DefaultVideoBitrates.Preset1000KBit:
                    VideoBitrateKBitEditBox.IsEnabled = false;
                    VideoBitrateKBit = 1000;
                    break;
                case DefaultVideoBitrates.Preset2000KBit:
                    VideoBitrateKBitEditBox.IsEnabled = false;
                    VideoBitrateKBit = 2000;
                    break;
                case DefaultVideoBitrates.Preset4000KBit:
                    VideoBitrateKBitEditBox.IsEnabled = false;
                    VideoBitrateKBit = 4000;
                    break;
                case DefaultVideoBitrates.Preset8000KBit:
                    VideoBitrateKBitEditBox.IsEnabled = false;
                    VideoBitrateKBit = 8000;
                    break;
                case DefaultVideoBitrates.Preset3000KBit:
                    VideoBitrateKBitEditBox.IsEnabled = false;
                    VideoBitrateKBit = 3000;
                    break;
                case DefaultVideoBitrates.Preset5000KBit:
                    VideoBitrateKBitEditBox.IsEnabled = false;
                    VideoBitrateKBit = 5000;
                    break;
                case DefaultVideoBitrates.Preset6000KBit:
                    VideoBitrateKBitEditBox.IsEnabled = false;
                    VideoBitrateKBit = 6000;
                    break;
                case DefaultVideoBitrates.Preset7000KBit:
                    VideoBitrateKBitEditBox.IsEnabled = false;
                    VideoBitrateKBit = 7000;
                    break;
                case DefaultVideoBitrates.Preset16000KBit:
                    VideoBitrateKBitEditBox.IsEnabled = false;
                    VideoBitrateKBit = 16000;
                    break;
                case DefaultVideoBitrates.Preset32000KBit:
                    VideoBitrateKBitEditBox.IsEnabled = false;
                    VideoBitrateKBit = 32000;
                    break;
                case DefaultVideoBitrates.Preset64000KBit:
                    VideoBitrateKBitEditBox.IsEnabled = false;
                    VideoBitrateKBit = 64000;
                    break;
                case DefaultVideoBitrates.Preset128000KBit:
                    VideoBitrateKBitEditBox.IsEnabled = false;
                    VideoBitrateKBit = 128000;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
