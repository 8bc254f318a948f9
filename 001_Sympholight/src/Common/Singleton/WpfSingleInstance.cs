/*
 * Keeps one running instance per event name. The first process creates a named auto-reset event
 * and waits on it through the thread pool. A later process that finds the event signals it and
 * exits. Each signal brings the first instance's main window forward on the dispatcher and arms a
 * polling timer that ends the process once no window has a numeric Left. UnregisterSingleInstance
 * releases the wait and then the event.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Sympholight.Common.Singleton
{
    public static class WpfSingleInstance
    {
        internal static DispatcherTimer Timer;
        private static EventWaitHandle _eventWaitHandle;
        private static RegisteredWaitHandle _threadPoolRegisteredWaitHandle;

        internal static void RegisterSingleInstance()
        {
            RegisterSingleInstance(SingleInstanceModes.ActiveWindow);
        }
        internal static void RegisterSingleInstance(SingleInstanceModes mode)
        {
            // extract the application ID from the executable's name so that we
            // can respond to it on a per-application basis
            string assemblyScopeName = System.Windows.Application.Current.GetType().Assembly.ManifestModule.ScopeName;
            WindowsIdentity user = WindowsIdentity.GetCurrent();
            if (user.User != null)
            {
                string userId = user.User.ToString();
                // The user's SID is appended only in MachineAndServerSession mode; every other
                // mode uses the module scope name alone.
                string eventName = string.Format("{0}{1}", assemblyScopeName, ((int) mode == (int) SingleInstanceModes.MachineAndServerSession) ? userId : String.Empty);

                // Any exception during the check or the registration is swallowed, and the process
                // keeps running without the single-instance wait.
                try
                {
                    EventWaitHandle eventWaitHandle;
                    if (EventWaitHandle.TryOpenExisting(eventName, out eventWaitHandle))
                    {
                        eventWaitHandle.Set();
                        eventWaitHandle.Dispose();
                        // A second instance signals the existing one and ends with exit code 0
                        // before its own startup goes any further.
                        Environment.Exit(0);
                    }
                    else
                    {
                        _eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, eventName);
                        // executeOnlyOnce is false and the timeout is infinite, so the callback
                        // runs on a pool thread for every signal while the registration lives;
                        // window work is therefore posted to the dispatcher.
                        _threadPoolRegisteredWaitHandle = ThreadPool.RegisterWaitForSingleObject(_eventWaitHandle, (x, y) =>
                        {
                            RemoveApplicationsStartupDeadlockForStartupCrushedWindows();

                            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    // Activation failures, such as a null main window, are
                                    // swallowed.
                                    Application.Current.MainWindow.Activate();
                                }
                                catch
                                {
                                }
                            }));
                        }, null, Timeout.Infinite, false);

                        RemoveApplicationsStartupDeadlockForStartupCrushedWindows();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        internal static void UnregisterSingleInstance()
        {
            if (_threadPoolRegisteredWaitHandle != null)
            {
                // The registered wait is unregistered before the event is disposed, so the pool is
                // not still waiting on a closed handle; nulling both fields turns a repeat call
                // into a no-op.
                _threadPoolRegisteredWaitHandle.Unregister(_eventWaitHandle);
                _threadPoolRegisteredWaitHandle = null;
            }
            if (_eventWaitHandle != null)
            {
                _eventWaitHandle.Dispose();
                _eventWaitHandle = null;
            }
        }

        public static void RemoveApplicationsStartupDeadlockForStartupCrushedWindows()
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The DispatcherTimer constructor that takes a callback also starts the timer,
                // which ticks every 0.1 s at SystemIdle priority; each call replaces Timer with a
                // new timer.
                Timer = new DispatcherTimer(TimeSpan.FromSeconds(0.1), DispatcherPriority.SystemIdle, (sender, args) =>
                {
                    // The process ends when every open window has a NaN Left, and also when no
                    // windows are open at all.
                    if(Application.Current.Windows.Cast<Window>().Count(w => !double.IsNaN(w.Left)) == 0)
                        Environment.Exit(0);
                }, Application.Current.Dispatcher);
            }), DispatcherPriority.Background);
        }
    }
}
