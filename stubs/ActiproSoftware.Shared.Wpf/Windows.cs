// Compile-only stand-in for Actipro's shared WPF assembly (ActiproSoftware.Windows,
// ActiproSoftware.Windows.Media, ActiproSoftware.Windows.Controls): a collection whose change
// notifications can be deferred, visual tree helpers and the themed message box.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;

namespace ActiproSoftware.Windows
{
    /// <summary>An observable collection whose change notifications can be held back during a batch of changes.</summary>
    public class DeferrableObservableCollection<T> : ObservableCollection<T>
    {
        private int _updateCount;
        private bool _changedDuringUpdate;

        public void BeginUpdate()
        {
            _updateCount++;
        }

        public void EndUpdate()
        {
            if (--_updateCount == 0 && _changedDuringUpdate)
            {
                _changedDuringUpdate = false;
                base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_updateCount > 0)
            {
                _changedDuringUpdate = true;
                return;
            }
            base.OnCollectionChanged(e);
        }
    }
}

namespace ActiproSoftware.Windows.Media
{
    /// <summary>Helpers for walking the visual tree.</summary>
    public static class VisualTreeHelperExtended
    {
        /// <summary>The first ancestor (the object itself excluded) of the given type, or null.</summary>
        public static DependencyObject GetAncestor(DependencyObject obj, Type ancestorType)
        {
            return obj == null ? null : GetCurrentOrAncestor(GetParent(obj), ancestorType);
        }

        /// <summary>The first ancestor (the object itself excluded) of type T, or null.</summary>
        public static T GetAncestor<T>(this DependencyObject obj) where T : DependencyObject
        {
            return GetAncestor(obj, typeof(T)) as T;
        }

        /// <summary>The object itself or its first ancestor of the given type, or null.</summary>
        public static DependencyObject GetCurrentOrAncestor(DependencyObject obj, Type ancestorType)
        {
            for (var current = obj; current != null; current = GetParent(current))
            {
                if (ancestorType.IsInstanceOfType(current))
                {
                    return current;
                }
            }
            return null;
        }

        private static DependencyObject GetParent(DependencyObject obj)
        {
            return obj is Visual || obj is System.Windows.Media.Media3D.Visual3D
                ? VisualTreeHelper.GetParent(obj)
                : LogicalTreeHelper.GetParent(obj);
        }
    }
}

namespace ActiproSoftware.Windows.Controls
{
    /// <summary>The themed message box; shows a message box over the main window.</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            return Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return Show(messageBoxText, caption, button, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            Window owner = Application.Current?.MainWindow;
            return owner != null
                ? System.Windows.MessageBox.Show(owner, messageBoxText, caption, button, image)
                : System.Windows.MessageBox.Show(messageBoxText, caption, button, image);
        }
    }
}
