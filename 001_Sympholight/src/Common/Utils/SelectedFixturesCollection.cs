/*
 * Lets a bound editor show the center of a fixture selection and move it.
 * SelectedFixturesCollection2D reads both centers from the wrapped collection once, at
 * construction. Each accepted edit of CenterX or CenterY then becomes a delta passed to
 * MoveCenterX or MoveCenterY, followed by a PropertyChanged event. The centers are never read
 * again, so moves made elsewhere do not appear in the cached values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Sympholight.Commands;
using SympholightCore.Arrangement;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;

namespace Sympholight.Common.Utils
{
    public class SelectedFixturesCollection
    {
        private readonly Layout _layout;
        private readonly CommandManager _undoRedoManager;
        protected double Pan;
        protected readonly List<LayoutItem> _deviceLayoutItems = new List<LayoutItem>();
        protected readonly List<SystemDevice> _systemDevices = new List<SystemDevice>();

        /// <summary>
        /// The constructor is protected, so instances come only from derived types; the layout and
        /// command manager are stored as given.
        /// </summary>
        protected SelectedFixturesCollection(Layout layout, CommandManager undoRedoManager)
        {
            _layout = layout;
            _undoRedoManager = undoRedoManager;
        }

        public List<SystemDevice> Devices
        {
            get { return _systemDevices; }
        }

        internal void FetchRequiredData()
        {
        }

        public double GetCenterX()
        {
            return 0;
        }

        public void MoveCenterX(double delta)
        {
        }

        public double GetCenterY()
        {
            return 0;
        }

        public void MoveCenterY(double delta)
        {
        }
    }

    public class SelectedFixturesCollection2D : INotifyPropertyChanged
    {
        private readonly SelectedFixturesCollection _collection;

        private double _centerX;
        private double _centerY;

        /// <summary>
        /// The cached centers are taken from the collection at this point and are not refreshed
        /// afterwards.
        /// </summary>
        public SelectedFixturesCollection2D(SelectedFixturesCollection collection)
        {
            _collection = collection;
            _centerX = _collection.GetCenterX();
            _centerY = _collection.GetCenterY();
        }

        /// <summary>
        /// An edit within 0.001 of the cached value is ignored: nothing moves and no change is
        /// notified.
        /// </summary>
        private static double Tolerance = 0.001;

        [DisplayName("Center X")]
        [Description("The position of the item in millimeters.")]
        public double CenterX
        {
            get { return _centerX; }
            set
            {
                if (Math.Abs(value - _centerX) > Tolerance)
                {
                    // The delta passed is old minus new, so moving CenterX from 10 to 12 calls
                    // MoveCenterX(-2).
                    _collection.MoveCenterX(_centerX - value);
                    _centerX = value;
                    OnPropertyChanged("CenterX");
                }
            }
        }

        [DisplayName("Center Y")]
        [Description("The position of the item in millimeters.")]
        public double CenterY
        {
            get { return _centerY; }
            set
            {
                if (Math.Abs(value - _centerY) > Tolerance)
                {
                    // The sign works as for CenterX: moving from 5 to 3 passes 2.
                    _collection.MoveCenterY(_centerY - value);
                    _centerY = value;
                    OnPropertyChanged("CenterY");
                }
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot null it.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
