/*
 * Window for editing one Modbus device. The constructor checks its services and builds a
 * ModbusDeviceSetupViewModel for the device id, exposed through a dependency property for XAML
 * bindings. OK asks the view model to update the device before closing, while Cancel just closes.
 * The Closed handler disposes the view model on either path. Each time the window becomes visible,
 * its height is fitted to the working area of the screen under its top-left corner.
 */
using System;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon;
using Torverex.Dali;
using Torverex.Dali.Annotations;
using Torverex.Devices.Contracts.Internal.Configuration;
using Sympholight.Commands;
using Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel;
using SympholightCore.Modbus;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.View
{
    public partial class ModbusDeviceSetupWindow : RibbonWindow
    {
        /// <summary>
        /// Registered without metadata, so the value stays null until the constructor assigns it.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            nameof(ViewModel), typeof(ModbusDeviceSetupViewModel), typeof(ModbusDeviceSetupWindow));

        public ModbusDeviceSetupWindow([NotNull]ICommandManager undoRedoManager, [NotNull]ISystemModel systemModel, [NotNull]ExternalModbusManager extModbusManager, Guid deviceId)
        {
            if (undoRedoManager == null)
                throw new ArgumentNullException(nameof(undoRedoManager));
            if (systemModel == null)
                throw new ArgumentNullException(nameof(systemModel));
            if (extModbusManager == null)
                throw new ArgumentNullException(nameof(extModbusManager));
            // Created before InitializeComponent so that bindings to ViewModel find it already set
            // when the XAML loads.
            ViewModel = new ModbusDeviceSetupViewModel(undoRedoManager, A.RibbonTabSwitcher.FocusSetup, systemModel, extModbusManager, deviceId);
            InitializeComponent();
        }

        public ModbusDeviceSetupViewModel ViewModel
        {
            get { return (ModbusDeviceSetupViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        public void GetCurrentScreeDimensions(out Size screenSize)
        {
            // The screen is taken from the window's top-left corner, so a window that spans two
            // monitors is sized for the one holding that corner.
            // The size is returned in device-independent units when the window has a presentation source.
            var source = PresentationSource.FromVisual(this);
            var topLeft = new Point(Left, Top);
            if (source != null && source.CompositionTarget != null)
            {
                // Left and Top are device-independent units, while Screen.FromPoint expects device
                // pixels, so the corner is converted first.
                topLeft = source.CompositionTarget.TransformToDevice.Transform(topLeft);
            }

            // The casts to int drop any fractional part of the pixel coordinates.
            var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)topLeft.X, (int)topLeft.Y));
            screenSize = new Size(screen.WorkingArea.Width, screen.WorkingArea.Height);
            if (source != null && source.CompositionTarget != null)
            {
                screenSize = (Size)source.CompositionTarget.TransformFromDevice.Transform((Vector)screenSize);
            }
        }

        private void HandleButtonOkClick(object sender, RoutedEventArgs e)
        {
            // Cancel skips this call, so only OK writes the edits to the device.
            ViewModel.UpdateDevice();
            Close();
        }

        private void HandleButtonCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ModbusDeviceSetupWindow_OnClosed(object? sender, EventArgs? e)
        {
            // Runs on every way of closing, including OK, Cancel and the title bar.
            ViewModel.Dispose();
        }

        // ReSharper disable once UnusedParameter.Local
        private void ModbusDeviceSetupWindow_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            object isVisible = e.NewValue;
            // NewValue is boxed, so the type test guards the unboxing cast.
            if (isVisible is bool && (bool)isVisible)
            {
                Size screenSize;
                GetCurrentScreeDimensions(out screenSize);
                // Height leaves 100 units of the working area free, but never goes below 450; for
                // example, a working area 1040 units high gives 940, and one 500 units high gives 450.
                Height = (screenSize.Height - 100) < 450 ? 450 : (screenSize.Height - 100);
            }
            // Width is set on every visibility change, including hiding, whereas height changes
            // only when the window becomes visible.
            Width = 700;
        }
    }
}
