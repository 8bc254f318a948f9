/*
 * A WPF user control that acts as a type-to-filter combo box over an ICollectionView, shown
 * through an Actipro PartEditBox drop-down. It copies the view's items into a private list and
 * keeps that list in step with the view's CollectionChanged events. Each time the filter text
 * changes, it rebuilds a filtered subset by case-insensitive substring match on each item's
 * display text, taken from DisplayMemberPath by reflection or else from ToString. The SelectedItem
 * and SelectedIndex dependency properties set each other and follow the view's current item. Text
 * box, list box and key and mouse handlers open and close the drop-down, write the selected item's
 * display text back, and raise PropertyChanged for derived properties so bindings refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ActiproSoftware.Windows.Controls.Editors;

namespace Sympholight.Common.UserControls
{
    /// <summary>
    /// Interaction logic for FilteredComboBoxControl.xaml
    /// </summary>
    public partial class FilteredComboBoxControl : UserControl, INotifyPropertyChanged
    {
        #region Private members

        /// <summary>
        /// Local copy of every item in ItemsSource, in view order. SelectedIndex and every IndexOf
        /// lookup refer to positions in this list. ChangeItemsSource fills it, and the
        /// collection-changed handler patches it.
        /// </summary>
        private readonly List<object> _entireItemsSourceList = new List<object>();
        /// <summary>
        /// Set whenever a selection is assigned, including by the dependency property callback.
        /// While it is set, TextChanged does not refilter, so text written from the selection
        /// leaves the filter alone. The next filtering key press in the text box clears it and
        /// filters by the box's current text.
        /// </summary>
        private bool _fireSelectedValueChanged;
        /// <summary>
        /// Set on a left mouse-down while the text box is not focused. The following mouse-up then
        /// selects all the text and marks the event handled.
        /// </summary>
        private bool _isAppendedValue;
        /// <summary>
        /// Set when the text changes and cleared just before the text box gets keyboard focus. It
        /// is read only in the final check of the key-down handler.
        /// </summary>
        private bool _isCurrentlyMouseDrag;
        /// <summary>
        /// The drop-down's list box, captured when it loads. It stays null until the drop-down
        /// content has loaded.
        /// </summary>
        private ListBox _partValuesListBox;
        /// <summary>
        /// The PartEditBox hosting the text box, taken from the drop-down-opened sender or found by
        /// walking up the visual tree. The list box's Unloaded handler sets it back to null, so the
        /// "editor is not open" checks then pass.
        /// </summary>
        private PartEditBox _parts;
        /// <summary>
        /// Backing delegate for the PropertyChanged event, replaced atomically by the accessors
        /// below.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Items from the full list whose lower-cased display text contains _selected.
        /// FilterListBoxItems rebuilds it on each call.
        /// </summary>
        private readonly List<object> _selectedItemsSourceList = new List<object>();
        /// <summary>
        /// Lower-cased filter text. An empty string matches every item, because string.Contains("")
        /// is true.
        /// </summary>
        private string _selected = string.Empty;
        /// <summary>
        /// Backing field for FilteredValues; each filter pass replaces it with a new collection.
        /// </summary>
        private ReadOnlyObservableCollection<object> _selectedValues;

        #endregion Private members

        #region Constructors

        public FilteredComboBoxControl()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Dependency Properties

        public static readonly DependencyProperty DisplayMemberPathProperty =
            DependencyProperty.Register("DisplayMemberPath", typeof(string),
                typeof(FilteredComboBoxControl),
                new UIPropertyMetadata(DisplayMemberPathPropertyChanged));

        public static readonly DependencyProperty HasItemsProperty =
            DependencyProperty.Register("HasItems", typeof(bool), typeof(FilteredComboBoxControl),
                new UIPropertyMetadata(HasItemsPropertyChanged));

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(ICollectionView),
                typeof(FilteredComboBoxControl),
                new PropertyMetadata(OnItemsSourcePropertyChanged));

        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int),
                typeof(FilteredComboBoxControl),
                new UIPropertyMetadata(SelectedValuePropertyChanged));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object),
                typeof(FilteredComboBoxControl),
                new UIPropertyMetadata(SelectedValuePropertyChanged));

        public static readonly DependencyProperty SelectedValuePathProperty =
            DependencyProperty.Register("SelectedValuePath", typeof(string),
                typeof(FilteredComboBoxControl),
                new UIPropertyMetadata(SelectedValuePathPropertyChanged));

        #endregion Dependency Properties

        #region Public Properties

        /// <summary>
        /// Lock-free accessors: each one reads the current delegate, builds a combined or reduced
        /// delegate, and swaps it in with CompareExchange. If another thread changed the field in
        /// between, the loop retries with the newer value, so no subscription is lost.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                var handler = _propertyChanged;
                PropertyChangedEventHandler assumed;

                do
                {
                    assumed = handler;
                    var newHandler = (PropertyChangedEventHandler)Delegate.Combine(assumed, value);
                    handler = Interlocked.CompareExchange(ref _propertyChanged, newHandler, assumed);
                } while (handler != assumed);
            }
            remove
            {
                var handler = _propertyChanged;
                PropertyChangedEventHandler assumed;

                do
                {
                    assumed = handler;
                    var newHandler = (PropertyChangedEventHandler)Delegate.Remove(assumed, value);
                    handler = Interlocked.CompareExchange(ref _propertyChanged, newHandler, assumed);
                } while (handler != assumed);
            }
        }

        public bool CanUnsetValue => true;

        public string DisplayMemberPath
        {
            get => (string)GetValue(DisplayMemberPathProperty);
            set => SetValue(DisplayMemberPathProperty, value);
        }

        /// <summary>
        /// Counts the items the current filter excludes, not those it keeps, and picks a singular
        /// or plural noun. With 10 items and 9 matches the result is "1 value"; with every item
        /// matching it is "0 values".
        /// </summary>
        public string FilteredItemsCount
        {
            get
            {
                var count = _entireItemsSourceList.Count - _selectedItemsSourceList.Count;
                return string.Format("{0} value{1}", count, count == 1 ? string.Empty : "s");
            }
        }

        public ReadOnlyObservableCollection<object> FilteredValues
        {
            get => _selectedValues;
            private set => _selectedValues = value;
        }

        /// <summary>
        /// True when the current filter hides at least one item.
        /// </summary>
        public bool HasFilteredItems => _entireItemsSourceList.Count - _selectedItemsSourceList.Count > 0;

        /// <summary>
        /// The setter also raises INotifyPropertyChanged, because SetValue alone only notifies
        /// dependency-property listeners.
        /// </summary>
        public bool HasItems
        {
            get => (bool)GetValue(HasItemsProperty);
            private set
            {
                SetValue(HasItemsProperty, value);
                OnPropertyChanged("HasItems");
            }
        }

        public ICollectionView ItemsSource
        {
            get => (ICollectionView)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// The flag is set before the equality check, so even a no-op assignment marks the
        /// selection as set.
        /// </summary>
        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set
            {
                _fireSelectedValueChanged = true;
                if (value == SelectedIndex) return;

                SetValue(SelectedIndexProperty, value);
                // An index outside the full list clears SelectedItem. The SelectedItem setter then
                // assigns SelectedIndex = IndexOf(item), which equals the value set here, so the
                // mutual recursion stops at the equality check. For example, SelectedIndex = 2
                // sets SelectedItem to list[2], which sets SelectedIndex to 2 again, which returns
                // at once.
                SelectedItem = value >= 0 && value < _entireItemsSourceList.Count ? _entireItemsSourceList[value] : null;
                OnPropertyChanged("SelectedValueAsString");
                OnPropertyChanged("FilteredItemsCount");
                OnPropertyChanged("HasFilteredItems");
            }
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set
            {
                _fireSelectedValueChanged = true;
                var oldItem = SelectedItem;
                // Reference comparison on object, so an equal but distinct instance still counts
                // as a change.
                if (oldItem == value)
                {
                    return;
                }

                SetValue(SelectedItemProperty, value);

                // Moves the PropertyChanged subscription from the old item to the new one, so
                // edits to the selected item refresh the displayed text. Items must implement
                // INotifyPropertyChanged, or the cast throws InvalidCastException.
                if (oldItem != null)
                {
                    ((INotifyPropertyChanged)oldItem).PropertyChanged -= HandleSelectedItemPropertyChanged;
                }

                if (value != null)
                {
                    ((INotifyPropertyChanged)value).PropertyChanged += HandleSelectedItemPropertyChanged;
                }

                // Keeps the index in line with the item's first position in the full list; -1 when
                // the item is not there.
                SelectedIndex = _entireItemsSourceList.IndexOf(value);

                // Moves the view's current item to match. CurrentChanged then reaches
                // HandleCurrentItemChanged, which returns because SelectedItem already equals the
                // current item. ItemsSource must be set before a selection is made.
                ItemsSource.MoveCurrentTo(value);

                //only change the visible text value if the editor is not currently open
                if (_parts == null || (_parts != null && !_parts.IsDropDownOpen))
                {
                    // Because the flag was set above, this text write does not refilter in the
                    // TextChanged handler.
                    PartTextBox.Text = SelectedValueAsString;
                    PartTextBox.SelectAll();
                }

                OnPropertyChanged("SelectedValueAsString");
                OnPropertyChanged("FilteredItemsCount");
                OnPropertyChanged("HasFilteredItems");
            }
        }

        /// <summary>
        /// Display text for the selection: empty for no selection, a fixed marker for an item
        /// missing from the full list, the value at DisplayMemberPath (empty if that value is
        /// null), or ToString when the path is empty.
        /// </summary>
        public string SelectedValueAsString
        {
            get
            {
                var obj = SelectedItem;

                if (obj != null)
                {
                    if (!_entireItemsSourceList.Contains(obj))
                    {
                        return "Not in Selection";
                    }

                    if (DisplayMemberPath.Length > 0)
                    {
                        var displayMemberValue = GetDeepPropertyValue(obj, DisplayMemberPath);

                        if (displayMemberValue == null)
                        {
                            return "";
                        }

                        return displayMemberValue.ToString();
                    }

                    return obj.ToString();
                }

                return "";
            }
        }

        public string SelectedValuePath
        {
            get => (string)GetValue(SelectedValuePathProperty);
            set => SetValue(SelectedValuePathProperty, value);
        }

        #endregion Public Properties

        #region Utility methods

        /// <summary>
        /// Walks a dotted path one public property at a time. For "Address.City" it reads
        /// instance.Address, then City on that result. Each step looks the name up on the previous
        /// property's declared type, not the runtime type of the value. A name not found on that
        /// type throws ArgumentException.
        /// </summary>
        public object GetDeepPropertyValue(object instance, string path)
        {
            var properties = path.Split(new char[] { '.' });
            var instanceType = instance.GetType();

            foreach (var name in properties)
            {
                var propertyInfo = instanceType.GetProperty(name);

                if (propertyInfo != null)
                {
                    instance = propertyInfo.GetValue(instance, null);
                    instanceType = propertyInfo.PropertyType;
                }
                else
                {
                    throw new ArgumentException("One of the properties in the path is not valid.");
                }
            }

            return instance;
        }

        #endregion Utility methods

        #region Private methods

        private static void DisplayMemberPathPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (FilteredComboBoxControl)d;
            control.DisplayMemberPath = e.NewValue.ToString();
        }

        private static void HasItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// When new collection is set, we want to setup an observer to watch for changes in the collection
        /// </summary>
        private static void OnItemsSourcePropertyChanged(
            DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as FilteredComboBoxControl)?.ChangeItemsSource(e.OldValue as ICollectionView, e.NewValue as ICollectionView);
        }

        private static void SelectedValuePathPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (FilteredComboBoxControl)d;
            control.SelectedValuePath = e.NewValue.ToString();
        }

        /// <summary>
        /// Shared callback for SelectedIndex and SelectedItem, so bindings that change the
        /// selection from outside also set the flag and refresh the derived properties.
        /// </summary>
        private static void SelectedValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (FilteredComboBoxControl)d;
            control._fireSelectedValueChanged = true;
            control.OnPropertyChanged("FilteredItemsCount");
            control.OnPropertyChanged("HasFilteredItems");
            control.OnPropertyChanged("SelectedItem");
            control.OnPropertyChanged("SelectedValueAsString");
        }

        /// <summary>
        /// Checks the element itself and then its visual parents. A PartEditBox found along the way
        /// is cached in _parts. When none is found, the earlier cached value, possibly null, is
        /// returned.
        /// </summary>
        private PartEditBox FindAncestor(DependencyObject element)
        {
            for (var parent = element; parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                if (parent is PartEditBox part)
                {
                    _parts = part;
                    break;
                }
            }

            return _parts;
        }

        private void OnPropertyChanged(string propertyName)
        {
            _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Mirrors an external change of the view's current item into the selection. Setting
        /// SelectedIndex also sets SelectedItem. A current item not found in the full list gives
        /// index -1 and clears the selection.
        /// </summary>
        private void HandleCurrentItemChanged(object sender, EventArgs e)
        {
            if (SelectedItem == ItemsSource.CurrentItem)
            {
                return;
            }

            var index = _entireItemsSourceList.IndexOf(ItemsSource.CurrentItem);
            SelectedIndex = index;
        }

        private void HandleFilteredComboBoxControlOnLoaded(object sender, RoutedEventArgs e)
        {
            //this is set here to force the ui to display any bound selected value initially
            PartTextBox.Text = SelectedValueAsString;
            PartTextBox.SelectAll();
        }

        /// <summary>
        /// Applies each change of the view to the local list by position, fixes the selection,
        /// clears the filter and raises the derived notifications.
        /// </summary>
        private void HandleItemsSourceValueOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (ItemsSource == null)
            {
                return;
            }

            var resetSelectedItem = false;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        // An add with no known position (-1) leaves the local list as it is.
                        if (e.NewStartingIndex <= -1)
                        {
                            break;
                        }

                        // An insert at or before the selected index shifts the selection. The
                        // selected item is kept and its index is updated after the insert.
                        if (SelectedIndex == -1)
                        {
                            // With no selection, the reset step below selects the last item:
                            // adding three items to an empty source leaves SelectedIndex at 2.
                            resetSelectedItem = true;
                        }

                        // New items go in one by one at consecutive positions starting at
                        // NewStartingIndex.
                        for (var i = 0; i < e.NewItems.Count; i++)
                        {
                            var position = e.NewStartingIndex + i;
                            _entireItemsSourceList.Insert(position, e.NewItems[i]);
                        }

                        // The index is found again by lookup: a selection at 4 with two items
                        // inserted at 1 becomes 6.
                        if (SelectedItem != null && SelectedIndex >= e.NewStartingIndex)
                        {
                            SelectedIndex = _entireItemsSourceList.IndexOf(SelectedItem);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    {
                        // A removal with no known position leaves the local list as it is.
                        if (e.OldStartingIndex <= -1)
                        {
                            break;
                        }

                        // When the removal point is at or before the selection, the reset step
                        // picks again. For example, with A, B, C and C selected at 2, removing C
                        // leaves two items; index 2 is out of range, so SelectedIndex becomes 1
                        // and B is selected.
                        if (SelectedIndex == -1 || (SelectedIndex >= e.OldStartingIndex))
                        {
                            resetSelectedItem = true;
                        }

                        // Removes as many entries as the event reports, starting at the old
                        // position.
                        _entireItemsSourceList.RemoveRange(e.OldStartingIndex, e.OldItems.Count);
                    }
                    break;

                // A move is handled as a removal at the old position followed by an insert at the
                // new one, then the selection's index is looked up again.
                case NotifyCollectionChangedAction.Move:
                    {
                        if (e.OldStartingIndex > -1)
                        {
                            _entireItemsSourceList.RemoveRange(e.OldStartingIndex, e.OldItems.Count);
                        }

                        if (e.NewStartingIndex > -1)
                        {
                            for (var i = 0; i < e.NewItems.Count; i++)
                            {
                                var position = e.NewStartingIndex + i;
                                _entireItemsSourceList.Insert(position, e.NewItems[i]);
                            }
                        }

                        if (SelectedItem != null)
                        {
                            SelectedIndex = _entireItemsSourceList.IndexOf(SelectedItem);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // Rebuilds the list by enumerating the view, which yields its items in the
                    // view's own order.
                    _entireItemsSourceList.Clear();
                    foreach (var item in ItemsSource)
                    {
                        _entireItemsSourceList.Add(item);
                    }

                    // The selection survives a reset only when the same instance is still present;
                    // otherwise the reset step picks again.
                    if (SelectedItem != null && _entireItemsSourceList.Contains(SelectedItem))
                    {
                        SelectedIndex = _entireItemsSourceList.IndexOf(SelectedItem);
                    }
                    else
                    {
                        resetSelectedItem = true;
                    }
                    break;
            }

            // Any change to the source clears the filter, so the drop-down lists every item again.
            _selected = string.Empty;
            FilterListBoxItems();

            if (resetSelectedItem)
            {
                // An in-range index selects whatever item now sits there. Otherwise the last item
                // is selected, or nothing when the list is empty, since Count - 1 is then -1.
                if (SelectedIndex >= 0 && SelectedIndex < _entireItemsSourceList.Count)
                {
                    SelectedItem = _entireItemsSourceList[SelectedIndex];
                }
                else
                {
                    SelectedIndex = _entireItemsSourceList.Count - 1;
                }
            }

            HasItems = _entireItemsSourceList.Count > 0;
            OnPropertyChanged("SelectedValueAsString");
            OnPropertyChanged("FilteredItemsCount");
            OnPropertyChanged("HasFilteredItems");
        }

        /// <summary>
        /// Opens the drop-down with the full unfiltered list, unless the open came from inside a
        /// TextBox or Button below the PartEditBox. It also does nothing when the previous filter
        /// matched no items.
        /// </summary>
        private void HandlePartEditBoxOnDropDownOpened(object sender, RoutedEventArgs e)
        {
            // Stops at the first PartEditBox going upward. Meeting a TextBox or Button first means
            // the event started inside one of them.
            for (var parent = e.OriginalSource as DependencyObject;
                 parent != null;
                 parent = VisualTreeHelper.GetParent(parent))
            {
                if (parent is PartEditBox)
                {
                    break;
                }

                if (parent is TextBox || parent is System.Windows.Controls.Button)
                {
                    return;
                }
            }

            if (_selectedItemsSourceList.Count == 0)
            {
                return;
            }

            if (!(sender is PartEditBox editBox))
            {
                return;
            }

            _parts = editBox;

            // Clears the list box highlight so that no row is preselected when it opens.
            if (_partValuesListBox != null)
            {
                _partValuesListBox.SelectedItem = null;
                _partValuesListBox.SelectedIndex = -1;
            }

            _selected = "";
            FilterListBoxItems();
            OnPropertyChanged("FilteredItemsCount");
            OnPropertyChanged("HasFilteredItems");

            editBox.IsDropDownOpen = true;
        }

        /// <summary>
        /// Clicking a row closes the drop-down and commits that row's item. Marking the mouse-up
        /// handled keeps the list box from handling the same click.
        /// </summary>
        private void HandlePartValuesListBoxItemOnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is ListBoxItem part))
            {
                return;
            }

            if (_parts != null)
            {
                _parts.IsDropDownOpen = false;
            }

            SelectedItem = part.Content;
            SelectedIndex = _entireItemsSourceList.IndexOf(SelectedItem);
            e.Handled = true;
        }

        /// <summary>
        /// Enter commits the highlighted row, and clears the selection when no row is highlighted.
        /// Up on the first row, Escape and Tab close the drop-down, restore the selected text and
        /// send focus back to the text box.
        /// </summary>
        private void HandlePartValuesListBoxOnKeyDown(object sender, KeyEventArgs e)
        {
            if (_partValuesListBox == null || _parts == null)
            {
                return;
            }

            if (e.Key == Key.Enter)
            {
                SelectedItem = _partValuesListBox.SelectedItem;
                SelectedIndex = _entireItemsSourceList.IndexOf(_partValuesListBox.SelectedItem);
            }

            if ((e.Key == Key.Up && _partValuesListBox.SelectedIndex == 0) ||
                (e.Key == Key.Escape || e.Key == Key.Tab))
            {
                _parts.IsDropDownOpen = false;

                if (SelectedItem != null)
                {
                    PartTextBox.Text = SelectedValueAsString;
                }

                PartTextBox.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Filters as soon as the list box loads, so it shows the current filter result.
        /// </summary>
        private void HandlePartValuesListBoxOnLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is ListBox listBox)
            {
                _partValuesListBox = listBox;
            }

            FilterListBoxItems();
        }

        /// <summary>
        /// Forgets the hosting editor once the drop-down content unloads; FindAncestor or the next
        /// open finds it again.
        /// </summary>
        private void HandlePartValuesListBoxOnUnloaded(object sender, RoutedEventArgs e)
        {
            _parts = null;
        }

        /// <summary>
        /// Empties the visible text and refocuses the box; the selection itself is not changed
        /// here.
        /// </summary>
        private void HandleResetButtonOnClick(object sender, RoutedEventArgs e)
        {
            PartTextBox.Text = "";
            PartTextBox.Focus();
        }

        /// <summary>
        /// The selected item's own property changed, so its display text may have changed too.
        /// </summary>
        private void HandleSelectedItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //only change the visible text value if the editor is not currently open
            if (_parts == null || (_parts != null && !_parts.IsDropDownOpen))
            {
                PartTextBox.Text = SelectedValueAsString;
                PartTextBox.SelectAll();
            }

            OnPropertyChanged("SelectedValueAsString");
        }

        private void HandleTextBoxOnLostFocus(object sender, RoutedEventArgs e)
        {
            //only change the visible text value if the editor is not currently open
            if (_parts == null || (_parts != null && !_parts.IsDropDownOpen))
            {
                PartTextBox.Text = SelectedValueAsString;
                PartTextBox.SelectAll();
            }
        }

        /// <summary>
        /// Restores the selected item's text unless the drop-down is open.
        /// </summary>
        private void HandleTextBoxOnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            //restore the value when the field loses focus, it will be changed if the user made a selection
            //only change the visible text value if the editor is not currently open
            if (_parts == null || (_parts != null && !_parts.IsDropDownOpen))
            {
                PartTextBox.Text = SelectedValueAsString;
                PartTextBox.SelectAll();
            }
        }

        /// <summary>
        /// Selects the whole text when the box is about to receive keyboard focus.
        /// </summary>
        private void HandleTextBoxOnPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            _isCurrentlyMouseDrag = false;
            ((TextBox)sender).SelectAll();
        }

        /// <summary>
        /// Only letters, top-row digits, numpad digits and the few keys in the switch go on past
        /// this point. Any other key, such as Enter or Delete, returns at once.
        /// </summary>
        private void HandleTextBoxOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key < Key.A || e.Key > Key.Z)
            {
                if (e.Key < Key.D0 || e.Key > Key.D9)
                {
                    if (e.Key < Key.NumPad0 || e.Key > Key.NumPad9)
                    {
                        switch (e.Key)
                        {
                            case Key.Back:
                            case Key.Space:
                            case Key.Oem3:
                            case Key.Oem7:
                            case Key.Decimal:
                            case Key.Subtract:
                                break;

                            default:
                                return;
                        }
                    }
                }
            }

            //ignore alt codes because they throw textinput events for some reason
            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down ||
                (e.Key == Key.System && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt))
            {
                return;
            }

            // The first filtering key after a selection clears the flag and filters by the text as
            // it stands before this key's character arrives. Later TextChanged events then filter
            // live.
            if (_fireSelectedValueChanged)
            {
                _fireSelectedValueChanged = false;

                _selected = PartTextBox.Text.ToLowerInvariant();
                FilterListBoxItems();
            }

            // When anything matches, opens the drop-down on the hosting editor, clearing the list
            // highlight so that no row is preselected.
            if (_selectedItemsSourceList.Count != 0)
            {
                var parts = FindAncestor((DependencyObject)sender);

                if (parts != null)
                {
                    if (!parts.IsDropDownOpen)
                    {
                        parts.IsDropDownOpen = true;

                        if (_partValuesListBox != null)
                        {
                            _partValuesListBox.SelectedItem = null;
                            _partValuesListBox.SelectedIndex = -1;
                        }
                    }
                    else if (_partValuesListBox != null)
                    {
                        switch (e.Key)
                        {
                            case Key.Down:
                            case Key.Tab:
                                _partValuesListBox.Focus();
                                break;
                        }
                    }
                }
            }

            if (!e.Handled && (e.Key == Key.Up || (e.Key == Key.Down && !_isCurrentlyMouseDrag)))
            {
                OnPropertyChanged("FilteredItemsCount");
                OnPropertyChanged("HasFilteredItems");
                OnPropertyChanged("SelectedValueAsString");
            }
        }

        /// <summary>
        /// Selects the whole text instead of one word, and marks the double-click handled.
        /// </summary>
        private void HandleTextBoxOnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ((TextBox)sender).SelectAll();
            e.Handled = true;
        }

        private void HandleTextBoxOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (!((TextBox)sender).IsFocused)
                {
                    _isAppendedValue = true;
                }
            }
        }

        /// <summary>
        /// Finishes a click that focused the box: the whole text is selected and the caret
        /// placement is suppressed.
        /// </summary>
        private void HandleTextBoxOnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (_isAppendedValue)
                {
                    ((TextBox)sender).SelectAll();
                    e.Handled = true;
                }

                _isAppendedValue = false;
            }
        }

        /// <summary>
        /// Filters live by the whole lower-cased text, except while a selection was just assigned.
        /// </summary>
        private void HandleTextBoxOnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_fireSelectedValueChanged)
            {
                return;
            }

            _isCurrentlyMouseDrag = true;
            _selected = ((TextBox)sender).Text.ToLowerInvariant();
            FilterListBoxItems();

            var noMatch = _selectedItemsSourceList.Count == 0;

            OnPropertyChanged("FilteredItemsCount");
            OnPropertyChanged("HasFilteredItems");

            if (!noMatch || _selectedItemsSourceList.Count == 0) return;

            var parts = FindAncestor((DependencyObject)sender);

            if (parts != null && !parts.IsDropDownOpen)
            {
                parts.IsDropDownOpen = true;
            }
        }

        /// <summary>
        /// Filters by the characters of this input event alone, e.Text, not by the whole contents
        /// of the box.
        /// </summary>
        private void HandleTextBoxOnTextInput(object sender, TextCompositionEventArgs e)
        {
            _selected = e.Text.ToLowerInvariant();
            FilterListBoxItems();
        }

        #endregion Private methods

        #region Private utility methods

        /// <summary>
        /// Moves the CollectionChanged and CurrentChanged subscriptions from the old view to the
        /// new one and recopies the items. The selection and the filtered list are not recomputed
        /// here.
        /// </summary>
        private void ChangeItemsSource(ICollectionView oldValue, ICollectionView newValue)
        {
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= HandleItemsSourceValueOnCollectionChanged;
                oldValue.CurrentChanged -= HandleCurrentItemChanged;
            }

            _entireItemsSourceList.Clear();

            if (newValue != null)
            {
                foreach (var filteredComboBoxControlItemSource in newValue)
                {
                    _entireItemsSourceList.Add(filteredComboBoxControlItemSource);
                }

                newValue.CollectionChanged += HandleItemsSourceValueOnCollectionChanged;
                newValue.CurrentChanged += HandleCurrentItemChanged;
            }

            HasItems = _entireItemsSourceList.Count > 0;
            OnPropertyChanged("SelectedValueAsString");
            OnPropertyChanged("FilteredItemsCount");
            OnPropertyChanged("HasFilteredItems");
        }

        /// <summary>
        /// Rebuilds the match list and publishes a new read-only collection instead of changing the
        /// old one, then raises FilteredValues so bindings take up the new instance. Callers
        /// lower-case _selected, and the display text is lower-cased here, so matching ignores
        /// case. For example, "ar" against "Mars", "Venus" and "Earth" keeps Mars and Earth.
        /// </summary>
        private void FilterListBoxItems()
        {
            _selectedItemsSourceList.Clear();
            var displayMemberPath = DisplayMemberPath;

            var obsc = new ObservableCollection<object>();

            foreach (var filteredComboBoxControlItemSource in _entireItemsSourceList)
            {
                var displayMemberValue = displayMemberPath.Length > 0
                    ? GetDeepPropertyValue(filteredComboBoxControlItemSource, displayMemberPath).ToString()
                        .ToLowerInvariant()
                    : filteredComboBoxControlItemSource.ToString().ToLowerInvariant();

                if (!displayMemberValue.Contains(_selected)) continue;
                _selectedItemsSourceList.Add(filteredComboBoxControlItemSource);
                obsc.Add(filteredComboBoxControlItemSource);
            }

            FilteredValues = new ReadOnlyObservableCollection<object>(obsc);
            OnPropertyChanged("FilteredValues");
        }

        #endregion Private utility methods
    }

    #region Helper classes

    /// <summary>
    /// Focuses a list item; a null item is ignored. If Focus returns false, the call is queued
    /// again on the item's dispatcher at ApplicationIdle priority. When asked, it also brings the
    /// template part named "content" into view, if that part exists.
    /// </summary>
    public static class FocusHelper
    {
        #region Public methods

        public static void Focus(ListBoxItem element, bool bringIntoView = false)
        {
            if (element == null)
            {
                return;
            }

            if (!element.Focus())
            {
                //couldn't focus the item, queue the focus call back onto the dispatcher and try to set it from there
                element.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (ThreadStart) (() => element.Focus()));
            }

            if (!bringIntoView)
            {
                return;
            }

            var control = (FrameworkElement)element.Template.FindName("content", element);
            control?.BringIntoView();
        }

        #endregion Public methods
    }

    #endregion Helper classes
}
