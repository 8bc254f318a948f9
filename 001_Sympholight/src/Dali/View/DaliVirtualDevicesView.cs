using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Sympholight.Commands;
using Sympholight.Commands.Devices;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using SympholightCore.DaliSL;

namespace Sympholight.Dali.View
{
    /// <summary>
    /// The DALI virtual devices view in the Setup tab's DALI/RDM tool window: the show's DALI devices
    /// (the DALI manager's virtual devices). A virtual device is matched to the real DALI device
    /// selected in the controller tree, or its match is broken; the devices of the layout groups
    /// selected in the show tree are identified; with associated selection on, the selected virtual
    /// devices become the selection of the Setup tab.
    /// </summary>
    public class DaliVirtualDevicesView : UserControl
    {
        private readonly ListBox _devices = new ListBox { DisplayMemberPath = "Name", SelectionMode = SelectionMode.Extended };
        private readonly Button _matchButton = new Button { Content = "Match", ToolTip = Properties.Resources.DaliVirtualDevicesView_MatchWithVirtualDeviceToRealDevice_ToolTip };
        private readonly Button _breakMatchButton = new Button { Content = "Unmatch", ToolTip = Properties.Resources.DaliVirtualDevicesView_BreakMatchVirtualDeviceWithRealDevice_ToolTip };
        private readonly ToggleButton _identifyButton = new ToggleButton { Content = "Identify", ToolTip = Properties.Resources.DaliVirtualDevicesView_IdentifyLayoutGroupDevices_ToolTip };
        private readonly ToggleButton _associatedSelectionButton = new ToggleButton { Content = "Select", ToolTip = Properties.Resources.DaliVirtualDevicesView_AssociatedSelectionOnOff_ToolTip };
        private readonly List<LayoutGroup> _identifiedGroups = new List<LayoutGroup>();
        private ExternalDaliManager _daliManager;
        private ISystemModel _systemModel;
        private SelectionManager _selectionManager;
        private ICommandManager _commandManager;

        public DaliVirtualDevicesView()
        {
            var toolBar = new StackPanel { Orientation = Orientation.Horizontal };
            toolBar.Children.Add(new TextBlock { Text = Properties.Resources.DaliVirtualDevicesView_VirtualDevices });
            toolBar.Children.Add(_matchButton);
            toolBar.Children.Add(_breakMatchButton);
            toolBar.Children.Add(_identifyButton);
            toolBar.Children.Add(_associatedSelectionButton);
            var panel = new DockPanel();
            DockPanel.SetDock(toolBar, Dock.Top);
            panel.Children.Add(toolBar);
            panel.Children.Add(_devices);
            Content = panel;

            _matchButton.Click += HandleMatchClick;
            _breakMatchButton.Click += HandleBreakMatchClick;
            _identifyButton.Checked += HandleIdentifyChecked;
            _identifyButton.Unchecked += HandleIdentifyUnchecked;
            _devices.SelectionChanged += HandleDevicesSelectionChanged;
        }

        /// <summary>
        /// Lists the DALI manager's virtual devices; called once by the main window.
        /// </summary>
        internal void Initialize(ExternalDaliManager daliManager, ISystemModel systemModel, SelectionManager selectionManager, ICommandManager commandManager)
        {
            _daliManager = daliManager;
            _systemModel = systemModel;
            _selectionManager = selectionManager;
            _commandManager = commandManager;
            _devices.ItemsSource = daliManager.DaliDevices;
        }

        private IList<ISystemDevice> SelectedDevices => _devices.SelectedItems.OfType<ISystemDevice>().ToList();

        /// <summary>
        /// Matches the selected virtual device to the first real DALI device of the controller
        /// tree's selection, as one undoable command; nothing happens without both.
        /// </summary>
        private void HandleMatchClick(object sender, RoutedEventArgs e)
        {
            ISystemDevice device = SelectedDevices.FirstOrDefault();
            ILiveDaliDevice liveDevice = _selectionManager?.DaliSelection.OfType<ILiveDaliDevice>().FirstOrDefault();
            if (device != null && liveDevice != null)
            {
                _commandManager.RecordCommand(new MatchDaliDevice(_daliManager, _systemModel, device.ID, liveDevice, A.RibbonTabSwitcher.FocusSetup));
            }
        }

        private void HandleBreakMatchClick(object sender, RoutedEventArgs e)
        {
            foreach (ISystemDevice device in SelectedDevices)
            {
                _daliManager?.UnMatchDevice(device);
            }
        }

        /// <summary>
        /// Starts identifying the devices of the layout groups selected in the show tree; they are
        /// stopped when the button is released.
        /// </summary>
        private void HandleIdentifyChecked(object sender, RoutedEventArgs e)
        {
            if (_selectionManager == null)
            {
                return;
            }
            _identifiedGroups.AddRange(_selectionManager.ShowTreeSelection.OfType<LayoutGroup>());
            foreach (LayoutGroup group in _identifiedGroups)
            {
                _daliManager.IdentifyGroupDevices(group.ID, true);
            }
        }

        private void HandleIdentifyUnchecked(object sender, RoutedEventArgs e)
        {
            foreach (LayoutGroup group in _identifiedGroups)
            {
                _daliManager.IdentifyGroupDevices(group.ID, false);
            }
            _identifiedGroups.Clear();
        }

        private void HandleDevicesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_associatedSelectionButton.IsChecked == true && _selectionManager != null)
            {
                _selectionManager.UpdateSelection(SelectedDevices.Cast<object>().ToList());
            }
        }
    }
}
