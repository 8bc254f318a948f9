using System.Collections.Generic;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.Model
{
    /// <summary>
    /// Editor model of a scene device whose channels together make one value of type T (e.g. a
    /// DALI scene definition). Setting Value hands it to the channels; the channels' values make
    /// a new definition.
    /// </summary>
    internal abstract class DeviceModel<T> : DeviceModel
    {
        private readonly DeviceModel<T> mMemberDevice;
        private readonly IChannelValuesProvider mChannelValuesProvider;
        private T mValue;
        private DeviceIndication mIndicator;
        private bool mIsSelected;

        protected DeviceModel(DeviceModel parent, ChannelModel[] channels, DeviceModel<T> memberDevice, IChannelValuesProvider channelValuesProvider) : base(parent)
        {
            mMemberDevice = memberDevice;
            mChannelValuesProvider = channelValuesProvider;
            Channels = channels;
        }

        /// <summary>
        /// The model whose device holds the system value: the given member device, else this one.
        /// </summary>
        public DeviceModel<T> MemberDevice => mMemberDevice ?? this;

        public IChannelValuesProvider ChannelValuesProvider => mChannelValuesProvider;

        public T Value
        {
            get { return mValue; }
            set
            {
                if (SetDefinition(value))
                {
                    SetProperty(ref mValue, value, nameof(Value), true);
                }
            }
        }

        public DeviceIndication Indicator
        {
            get { return mIndicator; }
            protected set { SetProperty(ref mIndicator, value, nameof(Indicator)); }
        }

        public bool IsSelected
        {
            get { return mIsSelected; }
            private set { SetProperty(ref mIsSelected, value, nameof(IsSelected)); }
        }

        /// <summary>
        /// Marks this model selected when its value is one of the selected ones; returns whether
        /// it is.
        /// </summary>
        public bool SetSelected(IList<T> selectedDevices)
        {
            IsSelected = selectedDevices != null && selectedDevices.Contains(Value);
            return IsSelected;
        }

        /// <summary>
        /// Leaves the selection: the model and its channels are no longer selected.
        /// </summary>
        public void DetachFromDevice()
        {
            IsSelected = false;
            ClearMemberSelections();
        }

        protected abstract T CreateDefinition();

        protected abstract bool SetDefinition(T definition);

        public abstract void UpdateSystemValue();
    }
}
