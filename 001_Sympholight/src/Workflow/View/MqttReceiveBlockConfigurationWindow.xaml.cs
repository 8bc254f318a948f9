/*
 * Lets the user edit the MQTT receive items of one workflow block in a themed data grid. The
 * constructor builds a MqttReceiveBlockConfigurationViewModel from the system model, the undo/redo
 * command manager and the block. The XAML reaches that view model through the ViewModel dependency
 * property. Edits reach the block only when OK calls UpdateBlock, and the Closed handler disposes
 * the view model. The grid handlers add rows seeded from an existing row, commit identifier text
 * when the box loses focus, and derive an identifier from a topic.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Sympholight.Commands;
using SympholightCore.Workflow.Model;
using Sympholight.Workflow.ViewModel;
using Sympholight.Common.Utils;

namespace Sympholight.Workflow.View
{
    /// <summary>
    /// Interaction logic for MqttReceiveBlockConfigurationWindow.xaml
    /// </summary>
    public partial class MqttReceiveBlockConfigurationWindow
    {
        /// <summary>
        /// Registered as a dependency property so that XAML bindings can reach the view model
        /// through the window; the CLR property only wraps GetValue and SetValue.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(MqttReceiveBlockConfigurationViewModel), typeof(MqttReceiveBlockConfigurationWindow));

        #region ctor

        /// <summary>
        ///     Initializes a new instance of the <see cref="MqttReceiveBlockConfigurationWindow" /> class.
        /// </summary>
        /// <param name="frontend">Frontend</param>
        /// <param name="undoRedoManager">Command manager</param>
        /// <param name="block">Block</param>
        /// <exception cref="ArgumentNullException">Exception for block</exception>
        public MqttReceiveBlockConfigurationWindow(SympholightWpfFrontend frontend,
            CommandManager undoRedoManager,
            IDesignTimeBlock block)
        {
            if (block == null)
            {
                throw new ArgumentNullException("block");
            }

            // Assigned before InitializeComponent so that the view model already exists when the
            // XAML tree and its bindings are built.
            this.ViewModel = new MqttReceiveBlockConfigurationViewModel(frontend.Backend.Models.SystemModel, undoRedoManager, A.RibbonTabSwitcher.FocusWorkflowDesigner, block);

            this.InitializeComponent();
        }

        public MqttReceiveBlockConfigurationViewModel ViewModel
        {
            get => (MqttReceiveBlockConfigurationViewModel)this.GetValue(ViewModelProperty);
            set => this.SetValue(ViewModelProperty, value);
        }

        #endregion

        public void GetCurrentScreeDimensions(out Size screenSize)
        {
            // Finds the working area of the monitor that holds the window's top-left corner, in
            // WPF device-independent units. WinForms Screen works in physical pixels, so the
            // corner is converted to device pixels and the working size is converted back. With no
            // presentation source, both transforms are identity. At 150% scaling, Left 100 becomes
            // pixel 150, and a 1920×1040 pixel working area becomes 1280×693.3.
            var source = PresentationSource.FromVisual(this);
            var toDevice = source?.CompositionTarget?.TransformToDevice ?? System.Windows.Media.Matrix.Identity;
            var fromDevice = source?.CompositionTarget?.TransformFromDevice ?? System.Windows.Media.Matrix.Identity;
            var topLeft = toDevice.Transform(new Point(this.Left, this.Top));
            var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)topLeft.X, (int)topLeft.Y));
            var workingSize = fromDevice.Transform(new Vector(screen.WorkingArea.Width, screen.WorkingArea.Height));
            screenSize = new Size(workingSize.X, workingSize.Y);
        }

        #region Private Methods

        private void HandleButtonOkClick(object sender, RoutedEventArgs e)
        {
            // The block is updated before Close, and Close raises Closed, which disposes the view
            // model; reversing the order would update through a disposed view model.
            this.ViewModel.UpdateBlock();
            this.Close();
        }

        private void HandleButtonCancelClick(object sender, RoutedEventArgs e)
        {
            // Closes without UpdateBlock, so edits are not written to the block.
            this.Close();
        }

        private void ReceiveMqttConfigurationWindow_OnClosed(object sender, EventArgs e)
        {
            this.ViewModel.Dispose();
        }
        private void ReceiveMqttConfigurationWindow_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var isVisible = e.NewValue;
            if (isVisible is true)
            {
                this.GetCurrentScreeDimensions(out var height);
                // Fills the monitor height but never goes below 510. A working height of 1040
                // gives 1025 (1040 − 15). A height of 540 gives 510, because 540 − 35 = 505 is
                // under 510.
                this.Height = height.Height - 35 < 510 ? 510 : height.Height - 15;
            }

            // The width is set on every visibility change, including hiding.
            this.Width = 775;
        }

        private void HandleButtonAddClick(object sender, RoutedEventArgs e)
        {
            // A new row copies the identifier stem, value type and topic of the selected row, or
            // of the first row when nothing is selected. An empty grid gets the fixed defaults.
            MqttReceiveBlockItemViewModel selectedItem = (MqttReceiveBlockItemViewModel)this.ThemedDataGrid.SelectedItem;
            if (selectedItem == null)
            {
                selectedItem = (MqttReceiveBlockItemViewModel)this.ViewModel.MqttItemsVm.FirstOrDefault();
            }
            if (selectedItem != null)
                this.ViewModel.AddDefaultItem(this.FixIdentifier(selectedItem.Identifier), selectedItem.ValueType, selectedItem.Topic);
            else
                this.ViewModel.AddDefaultItem("MqttRec", MqttValueType.String, "");
        }

        /// <summary>
        /// Removes the trailing digits and underscores from the identifier (value in the ID column),
        /// so that a new number can be appended when the user clicks on add.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <returns>The identifier without its numeric suffix.</returns>
        private string FixIdentifier(string identifier)
        {
            string result = string.Empty;
            bool numsReached = false;
            // Walks backwards until it meets the first character that is neither a number nor '_'.
            // From that character on, everything is kept, so only the trailing run is dropped.
            // "Temp_12" gives "Temp", "A1_B2" gives "A1_B", and "123" gives an empty string.
            for ( int i = identifier.Length - 1; i >= 0; i--)
            {
                char current = identifier[i];
                if (!numsReached && !(char.IsNumber(current) || current == '_'))
                {
                    numsReached = true;
                }
                if (numsReached)
                {
                    result = result.Insert(0, new string(current, 1));
                }
            }
            return result;
        }

        private void UIElement_OnLostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = e.Source as TextBox;
            // Only the identifier text box is handled; its text goes straight into the row view
            // model when focus leaves it.
            if (sender is TextBox && ((TextBox)sender).Name == "textBoxIdentifier")
            {
                if (textBox != null)
                {
                    var dc = textBox.DataContext as MqttReceiveBlockItemViewModel;
                    dc.Identifier = ((TextBox)sender).Text;
                }
            }
        }

        private void ButtonCopyTopicToId_OnClick(object sender, RoutedEventArgs e)
        {
            var button = e.Source as Button;
            if (button != null)
            {
                var topic = (button.DataContext as MqttReceiveBlockItemViewModel).Topic;
                // A blank or whitespace-only topic leaves the identifier unchanged.
                if (string.IsNullOrWhiteSpace(topic))
                {
                    return;
                }
                try
                {
                    // Takes the part after the last '/' or '\', so "plant/line1/temp" gives
                    // "temp". With no separator, or only one at index 0, the whole topic is used.
                    // A trailing separator gives an empty identifier. An exception is swallowed
                    // and leaves the identifier as it was.
                    var lastLevelIdx = topic.LastIndexOfAny(new[] { '/', '\\' });
                    (button.DataContext as MqttReceiveBlockItemViewModel).Identifier = lastLevelIdx > 0
                        ? topic.Substring(lastLevelIdx + 1, topic.Length - lastLevelIdx - 1)
                        : topic;
                }
                catch (Exception)
                {

                }
            }
        }

        #endregion
    }
}
