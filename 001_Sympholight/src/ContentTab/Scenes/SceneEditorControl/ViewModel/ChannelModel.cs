/*
 * Holds the view-side state shared by every channel cell in the scene editor: its index, names,
 * colours, selection and whether values are shown as percentages. Subclasses supply the Value text
 * and raise ChannelValueChanged through OnChannelValueChanged when the underlying value changes,
 * while property setters raise PropertyChanged for data binding. The owning device model is
 * assigned afterwards through Parent and the converter through ChannelValueConverter; CanMoveRight
 * needs the first and the subclasses' Value needs the second.
 */
using System;
using System.ComponentModel;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Rendering;
using Torverex.Scripting.Compatibility;
using Sympholight.Annotations;
using Sympholight.ContentTab.Scenes.SceneEditorControl.Model;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel
{
    internal abstract class ChannelModel : INotifyPropertyChanged
    {
        private bool _usePercentage;

        private string _name;

        private int _index;

        private string _shortName;

        private DeviceModel _parent;

        private bool _isSelected;

        private ProPhotoColor _channelColor = ProPhotoColors.Black;

        private ProPhotoColor _targetColor;

        private readonly ChannelType _typeValue;

        private ChannelValueConverter _channelValueConverter;

        private EventHandler<ChannelValueChangedEventArgs> _channelValueChanged;

        protected ChannelModel(int index, ChannelType type)
        {
            Index = index;
            _typeValue = type;
            Name = Type.Name;
            // The short label is the first two characters of the type's name plus "..", e.g. "Red"
            // gives "Re.."; a type name shorter than two characters makes Substring throw.
            // Subclasses may overwrite both names afterwards.
            ShortName = Name.Substring(0, 2) + "..";
        }

        /// <summary>
        /// BackgroundColor, IsSelected and UsePercentage raise PropertyChanged only on a real
        /// change, while Index, Name, ShortName and Parent raise it on every assignment.
        /// </summary>
        public ProPhotoColor BackgroundColor
        {
            get => _channelColor;
            set
            {
                if (value != _channelColor)
                {
                    _channelColor = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Set by subclasses without any change notification.
        /// </summary>
        public ProPhotoColor TargetColor
        {
            get => _targetColor;
            protected set => _targetColor = value;
        }

        public int Index
        {
            get => _index;
            protected set
            {
                _index = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Throws when Parent is null. For a device with 3 channels, index 2 is the last and cannot
        /// move right.
        /// </summary>
        public bool CanMoveRight => Index < Parent.Channels.Length - 1;

        public bool CanMoveLeft => Index > 0;

        public ChannelType Type => _typeValue;

        public string Name
        {
            get => _name;
            protected set
            {
                _name = value;
                OnPropertyChanged();
            }
        }

        public string ShortName
        {
            get => _shortName;
            protected set
            {
                _shortName = value;
                OnPropertyChanged();
            }
        }

        public bool UsePercentage
        {
            get => _usePercentage;
            set
            {
                if (_usePercentage != value)
                {
                    _usePercentage = value;
                    OnPropertyChanged();
                }
            }
        }

        internal ChannelValueConverter ChannelValueConverter
        {
            get => _channelValueConverter;
            set => _channelValueConverter = value;
        }

        internal DeviceModel Parent
        {
            get => _parent;
            set
            {
                _parent = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Backed by an explicit delegate field so that OnChannelValueChanged can raise the event
        /// from this base class on behalf of subclasses.
        /// </summary>
        public event EventHandler<ChannelValueChangedEventArgs> ChannelValueChanged
        {
            add => _channelValueChanged += value;
            remove => _channelValueChanged -= value;
        }

        protected void OnChannelValueChanged(ChannelValueChangedEventArgs args)
        {
            _channelValueChanged?.Invoke(this, args);
        }

        internal abstract void ClearMemberSelect();

        /// <summary>
        /// Ends typing in the channel's cell: the cell shows the value again as the converter
        /// formats it.
        /// </summary>
        public void EndEdit()
        {
            OnPropertyChanged(nameof(Value));
        }

        public abstract string Value { get; set; }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this with no
        /// argument.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
