/*
 * Wraps a LiveDaliDevice as a bindable item. Identity values such as address, line name, type and
 * protocol are read straight from the device. IsMatched, IsOnline and IsIndicating are held
 * locally and raise PropertyChanged only when their value actually changes. The constructor
 * subscribes to the device line's indicate event. Dispose detaches that handler and other device
 * handlers, then drops the device reference, after which members that read LiveDevice can no
 * longer be used.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Sympholight.Annotations;
using SympholightCore.Dali;
using SympholightCore.Dali.Model;
using SympholightCore.Interfaces.Dali;
using SympholightCore.Topology;

namespace Renbevel.Dali.ViewModel
{
    public partial class ConnectedItem : IDaliItem, INotifyPropertyChanged, System.IDisposable
    {
        /// <summary>
        /// Guards Dispose so that repeated calls detach the handlers only once.
        /// </summary>
        private bool mIsDisposed;
        private byte mCurrentLevel;
        private bool mIsIndicating;
        private bool mIsMatched;
        private bool mIsOnline;
        private LiveDaliDevice mLiveDevice;

        /// <summary>
        /// The ballast and its ExternalLine must be non-null, because the subscription below
        /// dereferences both.
        /// </summary>
        public ConnectedItem(LiveDaliDevice ballast)
        {
            LiveDevice = ballast;

            LiveDevice.ExternalLine.DeviceIndicate += OnLiveDevice_Indicate;

        }

        public DaliProtocolType ProtocolType => LiveDevice.Identifier.ProtocolType;

        public System.Guid LineEngineId => LiveDevice.Identifier.LineEngineId;

        public LiveDaliDevice LiveDevice
        {
            get { return mLiveDevice; }
            private set { mLiveDevice = value; }
        }

        public bool IsMatched
        {
            get { return mIsMatched; }
            set
            {
                if (mIsMatched == value)
                {
                    return;
                }
                mIsMatched = value;
                OnPropertyChanged();
            }
        }

        public bool IsOnline
        {
            get { return mIsOnline; }
            set
            {
                if (mIsOnline == value)
                {
                    return;
                }
                mIsOnline = value;
                OnPropertyChanged();
            }
        }

        public bool IsIndicating
        {
            get { return mIsIndicating; }
            set
            {
                if (mIsIndicating == value)
                {
                    return;
                }
                mIsIndicating = value;
                OnPropertyChanged();
            }
        }

        public byte CurrentLevel
        {
            get { return mCurrentLevel; }
            // Stores the level and forwards it to the device on every assignment, even when it
            // equals the current value, and raises no PropertyChanged.
            set
            {
                mCurrentLevel = value;
                LiveDevice.SetLevel(mCurrentLevel);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string LineName => LiveDevice.LineName;

        public SystemDeviceType Type => LiveDevice.Type;

        public byte ShortAddress => LiveDevice.Identifier.ShortAddress;

        public string Name
        {
            get { return LiveDevice.Name; }
            // Assignments are ignored; the name is always read from the device.
            set { }
        }

        public DaliDeviceAddress Address => LiveDevice.Identifier;

        public bool IsAddressEqual(DaliDeviceAddress address)
        {
            return address.Equals(LiveDevice.Identifier);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected void Dispose(bool disposing)
        {
            if (!mIsDisposed)
            {
                if (disposing)
                {
                    if (mLiveDevice != null)
                    {
                        mLiveDevice.HasSystemDeviceChanged -= LiveDevice_HasSystemDeviceChanged;
                        mLiveDevice.IsOnlineChanged -= LiveDevice_IsOnlineChanged;
                        // The handlers are removed before the reference is cleared because this
                        // removal still reads LiveDevice.
                        LiveDevice.ExternalLine.DeviceIndicate -= OnLiveDevice_Indicate;
                        LiveDevice = null;
                    }
                }
                mIsDisposed = true;
            }
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null dereference.
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnLiveDevice_Indicate(object sender, DaliDeviceIndicateEventArgs e)
        {
            var address = e.Address;
            // The indicate event comes from the whole line, so each item compares the event
            // address with its own identifier and ignores all others.
            if (address.Equals(LiveDevice.Identifier))
            {
                // Values below 254 set IsIndicating to true, while 254 and 255 set it to false;
                // for example, 100 gives true and 254 gives false.
                IsIndicating = e.IndicateValue < 254 ? true : false;
            }
        }
    }
}
