using System;
using Sympholight.Annotations;
using Torverex.Devices.Contracts.Internal.Rendering;
using Torverex.Scripting.Compatibility;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl
{
    /// <summary>
    /// Device channel model
    /// </summary>
    /// <typeparam name="T">Value</typeparam>
    internal class DeviceChannelModel<T> : VirtualDeviceChannel
    {
        #region Private Fields

        private T _value; //the value
        // ReSharper disable once NotAccessedField.Local
        private bool _isRecordingCommand;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceChannelModel{T}"/> class.
        /// </summary>
        /// <param name="displayElementIndex">Index of the display element.</param>
        /// <param name="type">The type.</param>
        /// <param name="value">The value.</param>
        protected DeviceChannelModel([ItemNotNull] int displayElementIndex, [NotNull] ChannelType type, T value) :
            base(displayElementIndex, type)
        {
            _value = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceChannelModel{T}"/> class.
        /// </summary>
        /// <param name="displayElementIndex">Index of the display element.</param>
        /// <param name="type">The type.</param>
        /// <param name="value">The value.</param>
        /// <param name="converter">The converter.</param>
        internal DeviceChannelModel(int displayElementIndex, ChannelType type, T value, IChannelValueConverter converter) :
            base(displayElementIndex, type)
        {
            _value = value;
            ChannelValueConverter = converter;
            if (type == ChannelTypes.WRED)
            {
                TargetColor = ProPhotoColors.Black;
            }
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public override string Value
        {
            get
            {
                // While an edit is being recorded, the getter still returns the current value.
                if (_isRecordingCommand)
                {
                    return ChannelValueConverter.Convert(_value, UsePercentage);
                }

                return ChannelValueConverter.Convert(_value, UsePercentage);
            }

            set
            {
                _isRecordingCommand = true;

                T oldValue = _value;
                // Conversion runs before the empty check, so the converter also sees empty input.
                T newValue = (T)ChannelValueConverter.ConvertBack(value, UsePercentage, typeof(T));

                if (string.IsNullOrEmpty(value))
                {
                    _isRecordingCommand = false;
                    return;
                }

                // Only a real change raises the change notification and adds a history item.
                if (_value == null || !_value.Equals(newValue))
                {
                    _value = newValue;
                    OnValueChanged(oldValue, newValue);
                }
            }
        }

        #endregion Public Properties

        #region Internal Methods

        /// <summary>
        /// When an edit was recorded, an empty value is written to end it and a value-changed
        /// notification is raised.
        /// </summary>
        internal override void FinishChange()
        {
            if (_isRecordingCommand)
            {
                Value = string.Empty;
                OnValueChanged(VirtualDeviceChannel.VALUECHANGEDEVENT);
            }
        }

        /// <summary>
        /// Gets the actual value.
        /// </summary>
        /// <value>The actual value.</value>
        internal T ValueInternal
        {
            get => _value;
            set
            {
                // Setting the value this way skips the history, so no undo entry is added.
                if (_value == null || !_value.Equals(value))
                {
                    _value = value;
                    OnValueChanged(VirtualDeviceChannel.VALUECHANGEDEVENT);
                }
            }
        }

        #endregion Internal Methods

        #region Protected Methods

        protected virtual void OnValueChanged(T oldValue, T newValue)
        {
            AddHistoryItem(new ValueChangedEventArgs<T>(this, oldValue, newValue));
            OnValueChanged(VirtualDeviceChannel.VALUECHANGEDEVENT);
        }

        #endregion Protected Methods
    }
}
