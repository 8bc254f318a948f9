/*
 * Lets the user edit the MQTT send items of one workflow block, each with an identifier, value
 * type, topic and retain flag. The window owns a MqttSendBlockConfigurationViewModel built in the
 * constructor and exposed to the XAML as a dependency property. OK writes edits to the block
 * through UpdateBlock before closing, Cancel only closes, and the Closed handler disposes the view
 * model. The remaining handlers size the window to its monitor and manage grid rows and
 * identifiers.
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
    /// Interaction logic for MqttSendBlockConfigurationWindow.xaml
    /// </summary>
    public partial class MqttSendBlockConfigurationWindow
    {
        /// <summary>
        /// Backing store for ViewModel, which lets the XAML bind to the view model through the
        /// window.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(MqttSendBlockConfigurationViewModel), typeof(MqttSendBlockConfigurationWindow));
        
        #region ctor

        /// <summary>
        ///     Initializes a new instance of the <see cref="MqttSendBlockConfigurationWindow" /> class.
        /// </summary>
        /// <param name="frontend">Frontend</param>
        /// <param name="undoRedoManager">Command manager</param>
        /// <param name="block">Block</param>
        /// <exception cref="ArgumentNullException">Exception for block</exception>
        public MqttSendBlockConfigurationWindow(SympholightWpfFrontend frontend,
            CommandManager undoRedoManager,
            IDesignTimeBlock block)
        {
            if (block == null)
            {
                throw new ArgumentNullException("block");
            }

            // Set before InitializeComponent so that the bindings find it when the XAML loads.
            this.ViewModel = new MqttSendBlockConfigurationViewModel(frontend.Backend.Models.SystemModel, undoRedoManager, A.RibbonTabSwitcher.FocusWorkflowDesigner, block);

            this.InitializeComponent();
        }

        public MqttSendBlockConfigurationViewModel ViewModel
        {
            get => (MqttSendBlockConfigurationViewModel)this.GetValue(ViewModelProperty);
            set => this.SetValue(ViewModelProperty, value);
        }

        #endregion

        public void GetCurrentScreeDimensions(out Size screenSize)
        {
            // Uses only the scale terms of the device transform: M11 for x and M22 for y. When the
            // window has no presentation source yet, these are 1.
            var toDevice = PresentationSource.FromVisual(this)?.CompositionTarget?.TransformToDevice ?? System.Windows.Media.Matrix.Identity;
            var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)(this.Left * toDevice.M11), (int)(this.Top * toDevice.M22)));
            // The working area comes back in pixels, so it is divided by the same scale. At 125%
            // scaling, a working height of 1040 pixels becomes 832 units.
            screenSize = new Size(screen.WorkingArea.Width / toDevice.M11, screen.WorkingArea.Height / toDevice.M22);
        }
        #region Private Methods

        private void HandleButtonOkClick(object sender, RoutedEventArgs e)
        {
            this.ViewModel.UpdateBlock();
            // UpdateBlock must run before Close, because the Closed handler disposes the view
            // model.
            this.Close();
        }

        private void HandleButtonCancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void SendMqttConfigurationWindow_OnClosed(object sender, EventArgs e)
        {
            this.ViewModel.Dispose();
        }

        private void SendMqttConfigurationWindow_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var isVisible = e.NewValue;
            if (isVisible is true)
            {
                this.GetCurrentScreeDimensions(out var height);
                // Grows with the monitor but never goes below 516. A working height of 832 gives
                // 817 (832 − 15). A height of 540 gives 516, since 540 − 35 = 505 is under 516.
                this.Height = height.Height - 35 < 516 ? 516 : height.Height - 15;
            }

            // This runs on every visibility change, whether the window is shown or hidden.
            this.Width = 965;
        }

        private void HandleButtonAddClick(object sender, RoutedEventArgs e)
        {
            // A new row takes the identifier stem, value type, topic and retain flag from the
            // selected row, or from the first row if none is selected. Without any rows it falls
            // back to fixed defaults.
            MqttSendBlockItemViewModel selectedItem = (MqttSendBlockItemViewModel)this.ThemedDataGrid.SelectedItem;
            if (selectedItem == null)
            {
                selectedItem = (MqttSendBlockItemViewModel)this.ViewModel.MqttItemsVm.FirstOrDefault();
            }
            if (selectedItem != null)
                this.ViewModel.AddDefaultItem(this.FixIdentifier(selectedItem.Identifier), selectedItem.ValueType, selectedItem.Topic, selectedItem.IsRetain);
            else
                this.ViewModel.AddDefaultItem("MqttSend", MqttValueType.String, "",false);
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
            // Drops only the trailing run of numbers and underscores; everything from the last
            // other character backwards is kept. "Pump_3" gives "Pump", "Out2_In5" gives
            // "Out2_In", and an empty identifier gives an empty string.
            for (int i = identifier.Length - 1; i >= 0; i--)
            {
                char current = identifier[i];
                if (!numsReached && !(char.IsNumber(current) || current =='_'))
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
            // Reacts only to the box named textBoxIdentifier and copies its text into the row view
            // model on focus loss.
            if (sender is TextBox && ((TextBox)sender).Name == "textBoxIdentifier")
            {
                if (textBox != null)
                {
                    var dc = textBox.DataContext as MqttSendBlockItemViewModel;
                    dc.Identifier = ((TextBox)sender).Text;
                }
            }
        }

        private void ButtonCopyTopicToId_OnClick(object sender, RoutedEventArgs e)
        {
            var button = e.Source as Button;
            if (button != null)
            {
                var topic = (button.DataContext as MqttSendBlockItemViewModel).Topic;
                if (string.IsNullOrWhiteSpace(topic))
                {
                    return;
                }
                try
                {
                    // Keeps the last topic level, so "site/hall/valve" gives "valve". A topic with
                    // no separator, or with one only at index 0, is used whole. Blank topics
                    // returned earlier, and exceptions here are ignored.
                    var lastLevelIdx = topic.LastIndexOfAny(new[] { '/', '\\' });
                    (button.DataContext as MqttSendBlockItemViewModel).Identifier = lastLevelIdx > 0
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
