/*
 * Shows a dialog that edits one design-time block through a view model held in a dependency
 * property. OK pushes the edits back to the block and closes; Cancel closes without doing so.
 * Either way the Closed handler disposes the view model. Each time the window becomes visible, its
 * height is fitted to the working area of the screen it sits on.
 */
using Sympholight.Commands;
using Sympholight.Workflow.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using SympholightCore.Workflow.Model;
using System.Windows.Forms;

namespace Sympholight.Workflow.View
{
    /// <summary>
    /// Interaction logic for ModbusDeviceConfigurationWindow.xaml
    /// </summary>
    public partial class ModbusDeviceConfigurationWindow
    {
        /// <summary>
        /// Registered without metadata, so the property reads null until the constructor assigns
        /// it.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            "ViewModel",
            typeof(ModbusDeviceConfigurationViewModel),
            typeof(ModbusDeviceConfigurationWindow));

        public ModbusDeviceConfigurationWindow(SympholightWpfFrontend frontend, CommandManager undoRedoManager, IDesignTimeBlock block)
        {
            if (block == null)
            {
                throw new ArgumentNullException("block");
            }

            // The view model is set before InitializeComponent, so it already exists when the XAML
            // content loads.
            ViewModel = new ModbusDeviceConfigurationViewModel(frontend.Backend.Models.SystemModel, undoRedoManager, A.RibbonTabSwitcher.FocusWorkflowDesigner, block);
            InitializeComponent();
        }

        public ModbusDeviceConfigurationViewModel ViewModel
        {
            get { return (ModbusDeviceConfigurationViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        public void GetCurrentScreeDimensions(out Size screenSize)
        {
           
            // The screen is picked by the window's top-left corner, so a window spanning two
            // monitors is sized to the one holding that corner.
            // The size is returned in device-independent units when the window has a presentation source.
            var source = PresentationSource.FromVisual(this);
            var topLeft = new System.Windows.Point(this.Left, this.Top);
            if (source != null && source.CompositionTarget != null)
            {
                // Screen.FromPoint takes physical pixels, so the position is converted from
                // device-independent units first.
                topLeft = source.CompositionTarget.TransformToDevice.Transform(topLeft);
            }

            // The int casts truncate any fractional coordinate.
            var curentScreen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int) topLeft.X, (int) topLeft.Y));
            // WorkingArea leaves out taskbars and docked bars, so the height fits the usable
            // space.
            screenSize = new Size(curentScreen.WorkingArea.Width, curentScreen.WorkingArea.Height);
            if (source != null && source.CompositionTarget != null)
            {
                screenSize = (Size)source.CompositionTarget.TransformFromDevice.Transform((Vector)screenSize);
            }
        }

        private void HandleButtonOkClick(object sender, RoutedEventArgs e)
        {            
            // Edits reach the block only on this path; closing by Cancel or the title bar discards
            // them.
            ViewModel.UpdateBlock();
            this.Close();
        }

        private void HandleButtonCancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ModbusDeviceConfigurationWindow_OnClosed(object sender, EventArgs e)
        {
            // Closed fires however the window is closed, so the view model is disposed on every
            // path.
            ViewModel.Dispose();
        }

        private void ModbusDeviceConfigurationWindow_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var isVisible = e.NewValue;
            if (isVisible is bool && ((bool)isVisible))
            {
                Size screenSize;
                GetCurrentScreeDimensions(out screenSize);
                // Height is the screen's working-area height minus 60, never below 400; e.g. a
                // working area 1040 units high gives 980, and one 430 units high gives 400.
                this.Height = (screenSize.Height - 60) < 400 ? 400 : (screenSize.Height - 60);
            }

            // The width is reset to 800 on every visibility change, including when the window is
            // hidden.
            this.Width = 800;
        }
    }
}
