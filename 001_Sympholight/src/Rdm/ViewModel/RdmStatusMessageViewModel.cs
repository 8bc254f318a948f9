namespace Sympholight.Rdm.ViewModel
{
    using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
    using Torverex.Devices.Rdm.Enum;
    using Torverex.Devices.Rdm.Model;
    using Torverex.Devices.Rdm.Model.AttributeDefinitions;
    using System;
    using System.Globalization;

    /// <summary>
    /// Wraps one RdmStatusMessageAttribute. Equality and the hash code depend only on that
    /// attribute's reference, so several view models built for the same attribute count as one in a
    /// HashSet.
    /// </summary>
    public class RdmStatusMessageViewModel : ViewModelBase, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// The last time the status message was received
        /// </summary>
        private DateTime _lastOccurrence;

        /// <summary>
        /// String version of the status message itself
        /// </summary>
        private string _statusString;

        /// <summary>
        /// The actual full message that the device sent as a status message. 
        /// Contains the Parameters as well.
        /// </summary>
        private string _message;
        
        /// <summary>
        /// The amount of times this message has been sent by the device
        /// </summary>
        private ulong _occurrence;

        /// <summary>
        /// The overall type of Message (Error, Warning, Advisory)
        /// </summary>
        private RdmStatusMessageType _type;

        /// <summary>
        /// The actual attribute that this ViewMode represents
        /// </summary>
        private readonly RdmStatusMessageAttribute _statusMessageAttribute;
        private bool _isDisposed;
        private readonly string _deviceUniqueId;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of <see cref="RdmStatusMessageViewModel" /> 
        /// </summary>
        public RdmStatusMessageViewModel(RdmStatusMessageAttribute statusMessageAttribute)
        {
            // The values are read once here. Later changes arrive through OnAttributeChanged.
            var wrapper = statusMessageAttribute.Value;

            _statusMessageAttribute = statusMessageAttribute;

            // Every instance subscribes to the shared run-time model event. Dispose must be called
            // to unsubscribe, otherwise the model keeps the instance alive.
            StatusMessageAttribute.RdmRunTimeModel.RdmAttributeChanged += OnAttributeChanged;

            _lastOccurrence = statusMessageAttribute.LastChange;
            _occurrence = wrapper.Occurrences;
            _type = wrapper.StatusMessage.StatusType;
            _statusString = GetStatusString(_type);
            _message = wrapper.ToString();

            // Get the numerical value of the DeviceUnique ID
            var id = statusMessageAttribute.Parent.Parent.Id;
            // The unique id is built only when both parts are known. Otherwise Device is empty.
            if (id.ManufacturerId.HasValue && id.DeviceId.HasValue)
            {
                _deviceUniqueId = new RdmUniqueId(id.ManufacturerId.Value, id.DeviceId.Value).ToString();
            }
            else
            {
                _deviceUniqueId = "";
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// There is no finalizer, so disposing is always true. The flag makes a second Dispose call
        /// do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                IsDisposed = true;
                if (disposing)
                {
                    StatusMessageAttribute.RdmRunTimeModel.RdmAttributeChanged -= OnAttributeChanged;
                }
            }
        }

        #endregion

        #region Public Properties

        public RdmStatusMessageAttribute StatusMessageAttribute => _statusMessageAttribute;

        public bool IsDisposed
        {
            get => _isDisposed;
            private set => _isDisposed = value;
        }

        /// <summary>
        /// The overall type of Message (Error, Warning, Advisory)
        /// </summary>
        public RdmStatusMessageType StatusType
        {
            get
            {
                return _type;
            }

            set
            {
                // StatusString is derived from the type, so the two are kept in step. No change
                // notification is raised for StatusType itself.
                if (_type != value)
                {
                    _type = value;
                    StatusString = GetStatusString(_type);
                }
            }
        }

        /// <summary>
        /// The overall type of Message (Error, Warning, Advisory) as a string
        /// </summary>
        public string StatusString
        {
            get
            {
                return _statusString;
            }

            set
            {
                if (_statusString != value)
                {
                    _statusString = value;
                    OnPropertyChanged(nameof(StatusString));
                }
            }
        }

        /// <summary>
        /// The message itself from the :<see cref="RdmStatusMessageViewModel" />
        /// </summary>
        public string Message
        {
            get
            {
                return _message;
            }

            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged(nameof(Message));
                }
            }
        }

        public string Device => _deviceUniqueId;

        /// <summary>
        /// The amount of times the Message has occured
        /// </summary>
        public ulong Occurrences
        {
            get
            {
                // Add 1 because its technically 1 message means 1 Occurrence
                return _occurrence + 1;
            }

            // The setter stores the raw count without the +1, so the getter and setter are not
            // symmetric. Passing back the displayed value would grow the count by one each time.
            set
            {
                if (_occurrence != value)
                {
                    _occurrence = value;
                    OnPropertyChanged(nameof(Occurrences));
                }
            }
        }

        /// <summary>
        /// The Datetime in string form of the last time this message was sent to the 
        /// application
        /// </summary>
        public string LastOccurrence
        {
            // Formatted with the current culture's general date and long time pattern.
            get
            {
                return _lastOccurrence.ToString("G");
            }

            set
            {
                DateTime newDate;
                // Text that cannot be parsed is silently ignored.
                if (DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.RoundtripKind, out newDate))
                {
                    if (newDate != _lastOccurrence)
                    {
                        _lastOccurrence = newDate;
                        OnPropertyChanged(nameof(LastOccurrence));
                    }
                }
            }
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">Comparison object</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (obj is RdmStatusMessageViewModel)
            {
                return Equals((RdmStatusMessageViewModel)obj);
            }

            return false;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="RdmStatusMessageViewModel" />.
        /// </returns>
        public override int GetHashCode()
        {
            // Consistent with Equals, which compares attributes by reference. This assumes the
            // attribute does not override GetHashCode in a way that differs from its identity.
            return StatusMessageAttribute == null ? 0 : StatusMessageAttribute.GetHashCode();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Is the passed in object equals to this one
        /// </summary>
        /// <param name="vm">Comparison object</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="RdmStatusMessageViewModel" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(RdmStatusMessageViewModel vm)
        {
            // Throws NullReferenceException if vm is null. The overload that takes an object
            // filters out null first.
            return ReferenceEquals(StatusMessageAttribute, vm.StatusMessageAttribute);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Set the LastOccurrence Date if its different from the current stored one
        /// </summary>
        /// <param name="lastSent">The new Datetime to set/compare</param>
        private void SetLastOccurrence(DateTime lastSent)
        {
            if (lastSent != _lastOccurrence)
            {
                _lastOccurrence = lastSent;
                OnPropertyChanged(nameof(LastOccurrence));
            }
        }

        /// <summary>
        /// Grab the display string from the :<see cref="RdmStatusMessageType" />
        /// </summary>
        /// <param name="statusType">The message type</param>
        private static string GetStatusString(RdmStatusMessageType statusType)
        {
            switch (statusType)
            {
                case RdmStatusMessageType.ESTA_SD_ADVISORY:
                    return Constants.Advisories;
                case RdmStatusMessageType.ESTA_SD_ERROR:
                    return Constants.Errors;
                case RdmStatusMessageType.ESTA_SD_WARNING:
                    return Constants.Warnings;
                default:
                    break;
            }

            // Unknown types map to an empty string, and the severity filters then never show such
            // messages.
            return string.Empty;
        }

        #endregion

        #region RunTimeModel Event Handlers

        /// <summary>
        /// When an Attribute changes on the Rdm Run time Model
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="args">Hold the event args (The Element ID and the StatusMessageAttribute that changed)</param>
        private void OnAttributeChanged(object sender, RdmModelAttributeChangedEventArgs args)
        {
            // The shared event fires for every attribute in the model, so each instance reacts
            // only to changes of its own attribute.
            if (args.EventType == RdmModelEventType.Changed && StatusMessageAttribute == args.ModelElement)
            {
                var wrapper = StatusMessageAttribute.Value;
                SetLastOccurrence(StatusMessageAttribute.LastChange);
                // The raw count from the model goes through the asymmetric setter. The getter then
                // adds one for display.
                Occurrences = wrapper.Occurrences;

                StatusType = wrapper.StatusMessage.StatusType;
                Message = wrapper.ToString();
            }
        }
        #endregion
    }
}
