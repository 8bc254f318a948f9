using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Types;

namespace Sympholight.ShowDeviceTree.DmxLibrary
{
    /// <summary>
    /// The device library tree in the Setup tab's device library tool window: the fixture types of
    /// the system model's library, by fixture. The type selected is the one the 3D scene's
    /// add-fixture and matrix tools place.
    /// </summary>
    public partial class DeviceLibraryTree : UserControl
    {
        private ISystemModel _systemModel;
        private ISystemDeviceType _currentSystemDeviceType;

        public DeviceLibraryTree()
        {
            InitializeComponent();
        }

        public event EventHandler CurrentSystemDeviceTypeChanged;

        /// <summary>
        /// The fixture type selected in the tree; null while a fixture node or nothing is selected.
        /// </summary>
        public ISystemDeviceType CurrentSystemDeviceType
        {
            get { return _currentSystemDeviceType; }
            private set
            {
                if (_currentSystemDeviceType == value)
                    return;

                _currentSystemDeviceType = value;
                CurrentSystemDeviceTypeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Lists the library of the system model, again whenever a fixture library is imported.
        /// </summary>
        public void Initialize(ISystemModel systemModel, IShowFileManager showFileManager)
        {
            _systemModel = systemModel;
            showFileManager.FixtureLibraryImported += (sender, e) => Dispatcher.BeginInvoke(new Action(Refill));
            Refill();
        }

        private void Refill()
        {
            // an import registers the types anew: the one selected before is gone
            CurrentSystemDeviceType = null;
            Tree.ItemsSource = _systemModel.FixtureDeviceTypes.OrderBy(t => t.DisplayName).GroupBy(t => t.Manufacturer).OrderBy(g => g.Key).ToList();
        }

        private void TreeSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            CurrentSystemDeviceType = Tree.SelectedItem as ISystemDeviceType;
        }
    }
}
