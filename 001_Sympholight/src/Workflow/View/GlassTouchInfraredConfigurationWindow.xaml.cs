/*
 * Lets the user edit the infrared ports of a design-time infrared block, where each port is a
 * device code and command pair held in the view model's Ports collection. The constructor builds
 * the view model, subscribes to its received-command event and sets it as data context before the
 * markup loads, and OnClosed unsubscribes and disposes it. Ports are added by taking the lowest
 * unused pair, or by capturing a received signal while configuration mode is active, and removed
 * by matching the clicked row's pair. OK records state and closes only when no two ports share a
 * pair.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Blocks.Endpoints.Engine;
using Sympholight.Workflow.ViewModel;
using SympholightCore;
using Sympholight.Commands;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.View
{
    /// <summary>
    /// Interaction logic for GlassTouchInfraredConfigurationWindow.xaml
    /// </summary>
    public partial class GlassTouchInfraredConfigurationWindow : RibbonWindow
    {
        /// <summary>
        /// Owns the Ports collection that every handler below reads and writes; it is disposed when
        /// the window closes.
        /// </summary>
        private readonly GlassTouchInfraredDesignTimeViewModel viewModel;

        public GlassTouchInfraredConfigurationWindow(SympholightWpfFrontend frontend,
                                            Sympholight.Commands.CommandManager undoRedoManager,
                                            IDesignTimeBlock block)
        {
            if (frontend == null) throw new ArgumentNullException("frontend");

            // The block must be a GlassTouchInfraredDesignTimeBlock, because the cast throws
            // InvalidCastException for any other type.
            viewModel = new GlassTouchInfraredDesignTimeViewModel((GlassTouchInfraredDesignTimeBlock)block,
                                                              A.RibbonTabSwitcher.FocusWorkflowDesigner,
                                                              undoRedoManager,
                                                              block.Owner);
            viewModel.InfraredCommandReceived += HandleBlockViewModelInfraredCommandReceivedInConfigurationMode;
            // The data context is set before InitializeComponent so that markup bindings resolve
            // against the view model as soon as they load.
            DataContext = viewModel;
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Unsubscribing before Dispose keeps later signals from reaching a window that has
            // closed.
            viewModel.InfraredCommandReceived -= HandleBlockViewModelInfraredCommandReceivedInConfigurationMode;

            viewModel.Dispose();

            base.OnClosed(e);
        }

        private void OnClickOk(object sender, RoutedEventArgs e)
        {
            // A duplicate pair keeps the window open and shows a warning, and nothing is recorded.
            if (ValidatePorts())
            {
                ApplyConfiguration();

                DialogResult = true;
                // Turning configuration mode off makes the received-command handler ignore further
                // signals.
                viewModel.ConfigurationModeActive = false;

                Close();
            }
            else
            {
                MessageBox.Show(this, Properties.Resources.DuplicatePortsMessageBoxCaption,
                                Properties.Resources.DuplicatePortsMessageBoxTitle,
                                MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void OnClickCancel(object sender, RoutedEventArgs e)
        {
            // Unlike OK, Cancel does not call RecordCurrentState.
            DialogResult = false;
            viewModel.ConfigurationModeActive = false;

            Close();
        }

        private void ApplyConfiguration()
        {
            viewModel.RecordCurrentState();
        }

        /// <summary>
        /// Device codes 0 to 255 form the outer loop and commands 0 to 127 the inner one, so the
        /// chosen pair is the lowest device, then the lowest command. For example, with ports (0,0)
        /// and (0,1) the new port is (0,2). If all 32768 pairs are taken, nothing is added.
        /// </summary>
        private void OnClickAddCommand(object sender, RoutedEventArgs e)
        {
            int deviceCode = -1;
            int command = -1;

            // Select the first free port available.
            for (int i = 0; i < 256; i++)
            {
                for (int j = 0; j < 128; j++)
                {
                    // Check if already has this device-command as 'Port'.
                    bool has = false;

                    for (int k = 0; k < viewModel.Ports.Count; k++)
                    {
                        if (viewModel.Ports[k].Device == i && viewModel.Ports[k].Command == j)
                        {
                            has = true;
                        }
                    }

                    if (!has)
                    {
                        deviceCode = i;
                        command = j;
                        break;
                    }
                }

                // The break above leaves only the command loop, so this check ends the device loop
                // once a free pair is found.
                if (deviceCode != -1 && command != -1)
                {
                    break;
                }
            }

            if (deviceCode == -1 || command == -1)
            {
                return;
            }

            // Both values fit in a byte because the device code is at most 255 and the command at
            // most 127. The default name comes from a resource format that takes the device code
            // and the command.
            viewModel.Ports.Add(new InfraredPort((byte)deviceCode,
                                                 (byte)command,
                                                 string.Format(Properties.Resources.DevicePortDefaultNameFormat,
                                                               deviceCode, command)));

            // New ports are appended, so scrolling to the end brings the added row into view.
            PortsScrollViewer.ScrollToEnd();
        }

        private void OnClickRemovePort(object sender, RoutedEventArgs e)
        {
            // The clicked element's DataContext is the port its row is bound to. Because the
            // lookup below matches by pair, the first port with that pair is the one removed.
            InfraredPort p = (InfraredPort)((FrameworkElement)e.Source).DataContext;

            int n = -1;

            for (int i = 0; i < viewModel.Ports.Count; i++)
            {
                InfraredPort port = viewModel.Ports[i];

                if (port.Device == p.Device && port.Command == p.Command)
                {
                    n = i;
                    break;
                }
            }

            // When nothing matched, n stays -1 and the list is unchanged.
            if (n >= 0 && n < viewModel.Ports.Count)
            {
                viewModel.Ports.RemoveAt(n);
            }
        }

        private void HandleBlockViewModelInfraredCommandReceivedInConfigurationMode(object sender,
                                                                                    InfraredReceivedEventArgs e)
        {
            // Signals are ignored unless configuration mode is on, and OK or Cancel switches it
            // off.
            if (viewModel.ConfigurationModeActive)
                {
                    // Index of the first port whose pair equals the received signal, or -1 if
                    // there is none.
                    int pi = -1;
                    for (int i = 0; i < viewModel.Ports.Count; i++)
                    {
                        InfraredPort port = viewModel.Ports[i];

                        if (port.Device == e.Command.DeviceCode && port.Command == e.Command.Command)
                        {
                            pi = i;
                            break;
                        }
                    }

                    if (pi == -1)
                    {
                        // No port yet with that signal!
                        // Propose to add the signal to the list...
                        Dispatcher?.Invoke(() =>
                                           {
                                               // The proposed name uses only the command number, so
                                               // command 12 gives "iRPort_12".
                                               InfraredPort port = new InfraredPort(e.Command.DeviceCode,
                                                       e.Command.Command,
                                                       "iRPort_" + e.Command.Command.ToString());

                                               EnterPortNameDialog portNameDialog = new EnterPortNameDialog(port)
                                                                                    {
                                                                                        Owner =
                                                                                                this,
                                                                                        WindowStartupLocation =
                                                                                                WindowStartupLocation
                                                                                                    .CenterOwner
                                                                                    };

                                               // This is a modal dialog, and the port is added only
                                               // when it returns true; closing it any other way
                                               // drops the port.
                                               bool? portNameDialogResult = portNameDialog.ShowDialog();

                                               if (portNameDialogResult is true)
                                               {
                                                   // pi was computed before the dialog opened, so the
                                                   // pair is checked again before adding.
                                                   AddInfraredPortIfUnique(port);
                                               }
                                           });
                    }
                    else
                    {
                        // The port already exists!
                        // Solicit the port number control to display the 
                        // message box panel for this port...
                        Dispatcher?.Invoke(() =>
                                           {
                                               // Uses the index found before the Invoke to ask the
                                               // existing port to raise its selection notification,
                                               // so its control can show it.
                                               viewModel.Ports[pi].FireSelectionNotificationOccurred();
                                           });
                    }
                }
            
        }

        /// <summary>
        /// Adds the port only when no existing port has the same device and command, and otherwise
        /// ignores it without any message.
        /// </summary>
        private void AddInfraredPortIfUnique(InfraredPort port)
        {
            bool has = false;

            for (int i = 0; i < viewModel.Ports.Count; i++)
            {
                InfraredPort p = viewModel.Ports[i];

                if (p.Device == port.Device && p.Command == port.Command)
                {
                    has = true;
                    break;
                }
            }

            if (!has)
            {
                viewModel.Ports.Add(port);
            }
        }

        private bool ValidatePorts()
        {
            bool valid = true;

            // Each pair of ports is compared once, since j starts after i, and an empty or
            // single-port list is valid.
            for (int i = 0; i < viewModel.Ports.Count; i++)
            {
                InfraredPort portA = viewModel.Ports[i];

                for (int j = i + 1; j < viewModel.Ports.Count; j++)
                {
                    InfraredPort portB = viewModel.Ports[j];

                    if (portA.Device == portB.Device &&
                        portA.Command == portB.Command)
                    {
                        valid = false;
                        break;
                    }
                }

                // Leaves the outer loop as well once a duplicate has been found.
                if (!valid)
                {
                    break;
                }
            }

            return valid;
        }
    }
}
