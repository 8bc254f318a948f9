/*
 * Shows a WPF message box owned by a window, waiting until that window has loaded and then passing
 * the chosen result to an optional callback. Show packs the text, caption, buttons and icon into
 * an argument array and hands them, with a delegate to the owner-taking MessageBox.Show overload,
 * to HandleAsyncCallback. If the owner is loaded, HandleAsyncCallback invokes that delegate with
 * the owner in front of the arguments. If not, it queues itself again on the owner's dispatcher
 * with the same arguments.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Sympholight
{
    public sealed class AsyncMessageBox
    {
        private readonly Window owner;
        private readonly Action<Delegate, Action<MessageBoxResult>, object[]> asyncCallback;

        public AsyncMessageBox(MainWindow owner)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            this.owner = owner;
            // The method-group delegate is created once here, so every re-queue in
            // HandleAsyncCallback reuses this instance.
            this.asyncCallback = HandleAsyncCallback;
        }

        public void Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, Action<MessageBoxResult> resultCallback = null)
        {
            Delegate messageBoxShowDelegate = new Func<Window, string, string, MessageBoxButton, MessageBoxImage, MessageBoxResult>(MessageBox.Show);
            Delegate @delegate = messageBoxShowDelegate;
            Action<MessageBoxResult> callback = resultCallback;

            object[] args = new object[4];
            args[0] = messageBoxText;
            args[1] = caption;
            args[2] = button;
            args[3] = icon;

            HandleAsyncCallback(@delegate, callback, args);
        }

        private void HandleAsyncCallback(Delegate @delegate, Action<MessageBoxResult> callback, params object[] args)
        {
            if (this.owner.IsLoaded)
            {
                // Example: Show passes four arguments, so allArgs gets five slots, with the owner
                // at index 0 to match the Window-first parameter order of the delegate.
                object[] allArgs = new object[1 + (args == null ? 0 : args.Length)];
                allArgs[0] = this.owner;
                args?.CopyTo(allArgs, 1);

                object result = @delegate.DynamicInvoke(allArgs);
                if (callback != null)
                {
                    callback.Invoke((MessageBoxResult)result);
                }
            }
            else
            {
                // Background priority lets pending loading work run first, and the call keeps
                // re-posting itself until IsLoaded is true. In that case the callback runs later,
                // after Show has already returned.
                this.owner.Dispatcher.BeginInvoke(DispatcherPriority.Background, this.asyncCallback, @delegate, callback, args);
            }
        }
    }
}
