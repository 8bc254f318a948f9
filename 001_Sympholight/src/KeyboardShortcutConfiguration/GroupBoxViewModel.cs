/*
 * Holds the bindable state of the group box for the current item: its id, category, text, icons,
 * shortcut list, selected shortcut and whether it may be edited. Each settable property stores its
 * value and raises PropertyChanged through Notify, so a bound view refreshes. Two read-only flags
 * choose which icon to show, and the UIElement icon wins over the image icon. Those flags have no
 * setters, so their notifications are raised from the setters of the icons they depend on.
 */
using Torverex.Base.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Sympholight.ActionPad.EditorLibrary.ViewModel;

namespace Sympholight.KeyboardShortcutConfiguration
{
    public class GroupBoxViewModel : INotifyPropertyChanged
    {
        public GroupBoxViewModel()
        {
            // Created once here, so CurrentItemShortcuts is never null. That property raises no
            // change notification, so views follow added or removed items through the collection's
            // own notifications.
            this._currentItemShortcuts = new ObservableRangeCollection<ListBoxItemViewModel>();
        }

        #region Private Members

        private string _currentCategory;
        private string _currentId;
        private ImageSource _currentImageIcon;
        private string _currentItemText;
        private UIElement _currentResourceElementIcon;
        private ListBoxItemViewModel _currentSelectedShortcut;
        private bool _isEditable;
        private ObservableRangeCollection<ListBoxItemViewModel> _currentItemShortcuts;
        #endregion

        #region Public Properties
        
        public bool IsEditable
        {
            set
            {
                // Like every setter below except CurrentItemShortcuts, this raises PropertyChanged
                // only when the value differs, so assigning the same value twice notifies once.
                if (_isEditable != value)
                {
                    _isEditable = value;
                    Notify(nameof(IsEditable));
                }
            }
            get { return _isEditable; }
        }

        /// <summary>
        /// The element icon takes precedence: when both icons are set, this is true and
        /// ShowImageIcon is false.
        /// </summary>
        public bool ShowResourceElementIcon => CurrentResourceElementIcon != null;

        public UIElement CurrentResourceElementIcon
        {
            set
            {
                if (_currentResourceElementIcon != value)
                {
                    _currentResourceElementIcon = value;
                    // ShowImageIcon depends on this icon too, so it is notified here as well. For
                    // example, clearing the element icon while CurrentImageIcon is set flips
                    // ShowImageIcon from false to true.
                    Notify(nameof(ShowResourceElementIcon));
                    Notify(nameof(CurrentResourceElementIcon));
                    Notify(nameof(ShowImageIcon));
                }
            }
            get { return _currentResourceElementIcon; }
        }

        public bool ShowImageIcon => !ShowResourceElementIcon && CurrentImageIcon != null;

        public ImageSource CurrentImageIcon
        {
            set
            {
                if (_currentImageIcon != value)
                {
                    _currentImageIcon = value;
                    Notify(nameof(ShowImageIcon));
                    Notify(nameof(CurrentImageIcon));
                }
            }
            get { return _currentImageIcon; }
        }

        public string CurrentId
        {
            set
            {
                if (_currentId != value)
                {
                    _currentId = value;
                    Notify(nameof(CurrentId));
                }
            }
            get { return _currentId; }
        }

        public string CurrentCategory
        {
            set
            {
                if (_currentCategory != value)
                {
                    _currentCategory = value;
                    Notify(nameof(CurrentCategory));
                }
            }
            get { return _currentCategory; }
        }

        public string CurrentItemText
        {
            set
            {
                if (_currentItemText != value)
                {
                    _currentItemText = value;
                    Notify(nameof(CurrentItemText));
                }
            }
            get { return _currentItemText; }
        }

        public ObservableRangeCollection<ListBoxItemViewModel> CurrentItemShortcuts
        {
            get { return this._currentItemShortcuts; }
            private set { this._currentItemShortcuts = value; }
        }

        public ListBoxItemViewModel CurrentSelectedShortcut
        {
            set
            {
                if (_currentSelectedShortcut != value)
                {
                    _currentSelectedShortcut = value;
                    Notify(nameof(CurrentSelectedShortcut));
                }
            }
            get { return _currentSelectedShortcut; }
        }

        #endregion

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        private void Notify(string propName)
        {
            // With no subscriber nothing happens. The sender is this view model.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }
        #endregion
    }
}
