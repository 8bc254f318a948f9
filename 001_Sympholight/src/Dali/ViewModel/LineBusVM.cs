/*
 * Wraps an optional bus and an optional external DALI line as a bindable view model. It mirrors
 * the line's running state, input type, invalid-input flag and unaddressed-device flag into
 * properties that raise PropertyChanged. The constructor subscribes three handlers on the line and
 * Dispose removes them, so Dispose is what detaches the instance from the line. Line events flow
 * through the handlers into property setters, which ignore equal values; some setters also update
 * a derived property, such as an icon state. Name and ID come from the bus's attributed element,
 * with fallbacks when there is no bus.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using log4net;
using Sympholight.Annotations;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using SympholightCore.DaliSL;

// ReSharper disable VirtualMemberCallInConstructor

namespace Sympholight.Dali.ViewModel
{
    public sealed class LineBusVM : INotifyPropertyChanged, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof (LineBusVM));
        private bool _disposed;
        private string _name;
        private bool _isOnline;
        private bool _isSynchronizing;
        /// <summary>
        /// Holds one of the LineVM icon constants. It starts as Icon_Confirmed when a line is
        /// attached and is recomputed each time IsOnline changes.
        /// </summary>
        private int _onlineIconState;
        private bool _unaddressedDevicesPresent;
        private DaliLineInputType _lineInputType;
        private bool _hasInvalidInputDevices;
        public ExternalDaliManager ExternalDaliManager;

        private readonly IBus _bus;
        private readonly ExternalDaliLine _line;
        private readonly Guid _id;

        /// <summary>
        /// Initializes a new instance; <paramref name="bus"/> may be <value>null</value>.
        /// </summary>
        public LineBusVM(IBus bus, ExternalDaliLine externalDaliLine)
        {
            _bus = bus;
            _line = externalDaliLine;
            // Without a bus the ID is Guid.Empty, and IsOnline later uses that to pick the unknown
            // icon instead of connected or disconnected.
            _id = bus == null ? Guid.Empty : ((IAttributedElement)bus).ID;
            // The name is cached here and re-read only by RefreshNameFromBus, so a later bus
            // rename does not show until that call.
            _name = Bus == null ? "<No Bus>" : ((IAttributedElement)Bus).Name;
            // Starts as true, so the first false report from the line raises a change. A true
            // report before that is dropped by the equality check and is not logged.
            _unaddressedDevicesPresent = true;
            if (Line != null)
            {
                // These are the three subscriptions that Dispose removes; until then the line
                // keeps a reference to this instance.
                Line.RunningState += LineOnRunningState;
                Line.PropertyChanged += LineOnPropertyChanged;
                Line.UnaddressedDevicesPresentChanged += Line_UnaddressedDevicesPresentChanged;
                _onlineIconState = LineVM.Icon_Confirmed;
                // Copies the current input type once; later changes arrive through
                // LineOnPropertyChanged. No PropertyChanged handler can be attached yet, so the
                // notifications raised here reach nobody.
                LineInputType = externalDaliLine.LineInputType;
            }
        }
        
        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose()
        {
            // The _disposed flag makes repeated calls no-ops, so the handlers are never removed
            // twice.
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            if (Line != null)
            {
                Line.RunningState -= LineOnRunningState;
                Line.PropertyChanged -= LineOnPropertyChanged;
                Line.UnaddressedDevicesPresentChanged -= Line_UnaddressedDevicesPresentChanged;
            }
        }

        /// <summary>
        /// Gets the bus.
        /// </summary>
        public IBus Bus
        {
            get { return _bus; }
        }

        /// <summary>
        /// Gets the DALI line.
        /// </summary>
        public ExternalDaliLine Line
        {
            get { return _line; }
        }

        /// <summary>
        /// Gets the id of the bus.
        /// </summary>
        public Guid ID
        {
            get { return _id; }
        }

        #region Event Handling

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // handler list, even if a subscriber detaches in between.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Event Handling

        private void LineOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two line property names are forwarded; any other name is ignored.
            if (e.PropertyName == "LineInputType")
            {
                if (Line != null)
                {
                    LineInputType = Line.LineInputType;
                }
            }
            else if (e.PropertyName == "HasInvalidInputDevices")
            {
                if (Line != null)
                {
                    HasInvalidInputDevices = Line.HasInvalidInputDevices;
                }
            }
        }
        
        private void LineOnRunningState(object sender, ExternalDaliLine.DaliLineStateProgress e)
        {
            if (e == null) return;
            var state = e.State;
            // Online and Offline set IsOnline and leave IsSynchronizing as it was. Syncing sets
            // IsSynchronizing, and every other state clears IsSynchronizing but leaves IsOnline.
            // For example, Syncing followed by Online leaves both true.
            switch (state)
            {
                case ExternalDaliLine.DaliLineStateProgress.LineState.Online:
                    this.IsOnline = true;
                    return;
                case ExternalDaliLine.DaliLineStateProgress.LineState.Offline:
                    this.IsOnline = false;
                    return;
                case ExternalDaliLine.DaliLineStateProgress.LineState.Syncing:
                    this.IsSynchronizing = true;
                    return;
                default:
                    this.IsSynchronizing = false;
                    return;
            }
        }

        private void Line_UnaddressedDevicesPresentChanged(object sender, bool e)
        {
            this.UnaddressedDevicesPresent = e;
        }

        #endregion

        #region Properties

        public string Name
        {
            get { return _name; }
            set
            {
                if (value == _name)
                {
                    return;
                }

                _name = value;
                OnPropertyChanged();
            }
        }

        public bool HasInvalidInputDevices
        {
            get
            {
                return _hasInvalidInputDevices;
            }
            set
            {
                if (_hasInvalidInputDevices == value)
                {
                    return;
                }
                _hasInvalidInputDevices = value;
                OnPropertyChanged();
            }
        }

        public bool IsOnline
        {
            get { return _isOnline; }
            set
            {
                if (value == _isOnline)
                {
                    return;
                }

                _isOnline = value;
                // The icon is derived after the field changes. An ID of Guid.Empty (no bus) gives
                // Icon_Unknown; otherwise true gives Icon_Connected and false gives
                // Icon_Disconnected. OnlineIconState raises its notification before IsOnline does.
                this.OnlineIconState = ID == Guid.Empty
                    ? LineVM.Icon_Unknown
                    : (IsOnline ? LineVM.Icon_Connected : LineVM.Icon_Disconnected);
                OnPropertyChanged();
            }
        }

        public bool UnaddressedDevicesPresent
        {
            get { return _unaddressedDevicesPresent; }
            // Private, so only the line's UnaddressedDevicesPresentChanged event changes this
            // value.
            private set
            {
                if (_unaddressedDevicesPresent == value)
                {
                    return;
                }

                _unaddressedDevicesPresent = value;
                // Logs only on a transition to true, because repeated true reports are already
                // filtered by the equality check above.
                if (_unaddressedDevicesPresent)
                {
                    Log.Info("DALI line " + this.Name + " has unaddressed devices.");
                }

                OnPropertyChanged();
            }
        }

        public int OnlineIconState
        {
            get { return _onlineIconState; }
            set
            {
                if (_onlineIconState == value)
                {
                    return;
                }

                _onlineIconState = value;
                OnPropertyChanged();
            }
        }

        public int LineInputTypeIconState
        {
            // Without a line the unknown icon is returned. Otherwise the DaliLineInputType value
            // itself is cast to int and used as the icon state.
            get { return _line == null? LineVM.Icon_LineInput_Unknown : (int) _lineInputType; }
            set
            {
                // The assigned value is not stored; assigning only raises a change notification.
                // LineInputType raises this name itself whenever it changes.
                OnPropertyChanged();
            }
        }

        public bool IsSynchronizing
        {
            get { return _isSynchronizing; }
            set
            {
                if (_isSynchronizing == value)
                {
                    return;
                }

                _isSynchronizing = value;
                OnPropertyChanged();
            }
        }

        public DaliLineInputType LineInputType
        {
            get { return _lineInputType; }
            set
            {
                if (_lineInputType == value)
                {
                    return;
                }

                _lineInputType = value;
                OnPropertyChanged();
                // LineInputTypeIconState is computed from this field, so its binding is told to
                // re-read it.
                OnPropertyChanged("LineInputTypeIconState");
            }
        }

        #endregion

        public override string ToString()
        {
            // Reads the bus name on each call, so it can differ from the cached Name until
            // RefreshNameFromBus runs.
            return Bus != null ? ((IAttributedElement) Bus).Name : "<No Bus>";
        }

        public void RefreshNameFromBus()
        {
            // Goes through the Name setter, so a notification fires only when the bus name has
            // actually changed.
            this.Name = Bus == null ? "<No Bus>" : ((IAttributedElement) Bus).Name;
        }
    }
}
