namespace Sympholight
{
    using System;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// The inactivity handlers of part 2, copied as written (MainWindow.2.xaml.cs, which keeps them,
    /// stays out of the build as a repeat of the built parts): in the mute-on-inactivity display
    /// mode, the output is muted once the window has seen no key press or mouse movement for a
    /// while, and any activity unmutes it.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// The inactivity time is named in no file; the output mutes after five minutes here.
        /// </summary>
        private readonly DispatcherTimer _inactivityTimer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(5) };

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            // Mouse movement counts as activity only while this window is active. Key presses
            // always count, because they reach this window only when it has focus.
            if (IsActive)
            {
                ResetInactivityTimer();
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            ResetInactivityTimer();
        }

        /// <summary>
        /// Only in the mute-on-inactivity display mode, any activity unmutes the output if it is
        /// muted and restarts the idle countdown. Calling Stop before Start resets the elapsed
        /// time.
        /// </summary>
        private void ResetInactivityTimer()
        {
            if (Sympholight.Properties.Settings.Default.MuteDisplayMode == MuteDisplayModes.MuteOutputDuringInactivity.ToString())
            {
                if (Frontend.Backend.Core.DevicesManager.MuteOutput)
                {
                    Frontend.Backend.Core.DevicesManager.MuteOutput = false;
                    SetUiMuteOutputToCheckBox();
                }
                _inactivityTimer.Stop();
                _inactivityTimer.Start();
            }
        }

        private void HandleInactivityTimerElapsed(object sender, EventArgs e)
        {
            _inactivityTimer.Stop();
            if (Sympholight.Properties.Settings.Default.MuteDisplayMode == MuteDisplayModes.MuteOutputDuringInactivity.ToString())
            {
                Frontend.Backend.Core.DevicesManager.MuteOutput = true;
                SetUiMuteOutputToCheckBox();
            }
        }

        /// <summary>
        /// The mute check box this shows the output mute in is in no file (the built window has
        /// none), so nothing is shown.
        /// </summary>
        private void SetUiMuteOutputToCheckBox()
        {
        }
    }
}
