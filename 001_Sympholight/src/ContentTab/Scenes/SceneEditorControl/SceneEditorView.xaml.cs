/*
 * Handles keyboard, mouse-wheel and click events on a scene editor's channel cells, turning them
 * into focus moves, channel selection and view-model commands. It also keeps the DALI device list
 * box selection in step with the view model's SelectedDevices collection, in both directions. The
 * SceneViewModel comes in through DataContext and is cached in _sceneViewModel, and most handlers
 * use that cache without a null check. Every channel selection goes through SelectChannel and
 * UpdateCurrentScene, which set CurrentSceneIndex and, for DALI scenes, raise
 * LivePreviewSceneChanged. Two flags coordinate the handlers: _valueEdit pauses navigation during
 * text editing, and _updatingListBoxSelection stops the two selection-sync handlers from echoing
 * each other.
 */
namespace Sympholight.ContentTab.Scenes.SceneEditorControl;

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Common.UserControls;
using Torverex.Contracts.Internal.Common;
using ChannelViewModel = Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel.ChannelModel;
using DeviceViewModel = Sympholight.ContentTab.Scenes.SceneEditorControl.Model.DeviceModel;

/// <summary>
///   Interaction logic for SceneEditorView.xaml
/// </summary>
public partial class SceneEditorView : UserControl
{
    // Using a DependencyProperty as the backing store for UsePercentage.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty UsePercentageProperty = DependencyProperty.Register("UsePercentage", typeof(bool), typeof(SceneEditorView), new FrameworkPropertyMetadata(true, HandleUsePercentageChanged));

    // Using a DependencyProperty as the backing store for CurrentSceneIndex.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty CurrentSceneIndexProperty = DependencyProperty.Register("CurrentSceneIndex", typeof(int), typeof(SceneEditorView));

    /// <summary>
    /// Raised with 0 when the data context changes, and with a channel index from
    /// UpdateCurrentScene, but only for DALI scenes.
    /// </summary>
    private EventHandler<ValueEventArgs<int>>? _livePreviewSceneChanged;

    /// <summary>
    /// Set only in SceneEditorViewDataContextChanged, by an as-cast of DataContext, so it is null
    /// until a SceneViewModel is assigned.
    /// </summary>
    private SceneViewModel _sceneViewModel;

    /// <summary>
    /// Set by a text box double-click and cleared when a text box loses focus; while it is true,
    /// CellPreviewKeyDown and ChannelVmMouseUp return at once, so arrow keys and clicks edit text
    /// instead of changing the selection.
    /// </summary>
    private bool _valueEdit;
    /// <summary>
    /// Reentrancy guard shared by ListBoxSelectionChanged and SelectedDevicesOnCollectionChanged;
    /// each one sets it while changing the other side, so the change event that results returns
    /// immediately.
    /// </summary>
    private bool _updatingListBoxSelection;

    public SceneEditorView()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// The explicit accessors store handlers in the private field, so the class can raise the event
    /// with a null-conditional Invoke.
    /// </summary>
    public event EventHandler<ValueEventArgs<int>> LivePreviewSceneChanged { add => this._livePreviewSceneChanged += value; remove => this._livePreviewSceneChanged -= value; }

    /// <summary>Gets or sets a value indicating whether use percentage.</summary>
    public bool UsePercentage
    {
        get => (bool)this.GetValue(UsePercentageProperty);
        set => this.SetValue(UsePercentageProperty, value);
    }

    /// <summary>Gets or sets the current scene index.</summary>
    public int CurrentSceneIndex
    {
        get => (int)this.GetValue(CurrentSceneIndexProperty);
        set => this.SetValue(CurrentSceneIndexProperty, value);
    }

    /// <summary>
    /// Reads the live keyboard state when called, not the state carried by any event args; either
    /// Ctrl key counts.
    /// </summary>
    private static bool IsCtrlPressed =>
        Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl);

    private static bool IsShiftPressed =>
        Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftShift);

    /// <summary>Get the first text box found in the visual tree, left-to-right depth-first.</summary>
    private static TextBox? GetFirstTextBoxChild(DependencyObject source)
    {
        // A TextBox returns itself without searching its own children; otherwise children are
        // tried in index order and the first non-null result wins, so a leaf that is not a text
        // box gives null.
        if (source is not TextBox child)
        {
            var childrenCount = VisualTreeHelper.GetChildrenCount(source);
            if (childrenCount <= 0)
            {
                return null;
            }

            for (var i = 0; i < childrenCount; i += 1)
            {
                var result = GetFirstTextBoxChild(VisualTreeHelper.GetChild(source, i));
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        return child;
    }

    /// <summary>Get the last text box found in the visual tree, left-to-right depth-first.</summary>
    private static TextBox? GetLastTextBoxChild(DependencyObject source)
    {
        if (source is not TextBox child)
        {
            var childrenCount = VisualTreeHelper.GetChildrenCount(source);
            if (childrenCount <= 0)
            {
                return null;
            }

            // Same search as GetFirstTextBoxChild, but children are tried from the highest index
            // down, so the rightmost, deepest text box is found first.
            for (var i = childrenCount - 1; i >= 0; i -= 1)
            {
                var result = GetLastTextBoxChild(VisualTreeHelper.GetChild(source, i));
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        return child;
    }

    /// <summary>Property change for use percentage.</summary>
    /// <param name="d">The dependency object.</param>
    /// <param name="e">The dependency property changed event args.</param>
    private static void HandleUsePercentageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // The cast holds because the property is registered with this owner type; with no view
        // model yet, nothing happens here, and SceneEditorViewDataContextChanged later pushes the
        // current value.
        var sceneEditorView = (SceneEditorView)d;
        sceneEditorView._sceneViewModel?.HandleUseIntensityChanged((bool)e.NewValue);
    }

    private static ChannelViewModel? MoveHelper(ChannelViewModel channel)
    {
        // The index is saved first because the focus moves below take focus off this channel's
        // element.
        var targetChannelIndex = channel.Index;
        // This only goes ahead when focus sits on a ListBoxItem; otherwise the as-cast gives null
        // and the method returns null without moving focus.
        FrameworkElement? focusedElement = Keyboard.FocusedElement as ListBoxItem;
        while (focusedElement is not TextBox && focusedElement != null)
        {
            focusedElement.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
            focusedElement = (FrameworkElement)Keyboard.FocusedElement;
        }

        // Once a text box has focus, the index-seeking overload walks on to the saved channel
        // index.
        return focusedElement != null
            ? MoveHelper(focusedElement, targetChannelIndex)
            : null;
    }

    /// <summary>
    ///   Move right until we find the target. If the current channel is no longer valid, return null.
    /// </summary>
    private static ChannelViewModel? MoveHelper(FrameworkElement element, int targetChannelIndex)
    {
        var channel = (ChannelViewModel)element.DataContext;
        // The loop continues while focus is not on a text box, or while the index differs and the
        // channel can still move right. Example: target 3 with focus on channel 1 moves to 2, then
        // 3, and stops. If CanMoveRight turns false first, it stops on that channel's text box.
        // Focus ending on a null DataContext gives null.
        while ((channel.Index != targetChannelIndex && channel.CanMoveRight) || element is not TextBox)
        {
            element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
            element = (FrameworkElement)Keyboard.FocusedElement;
            channel = (ChannelViewModel?)element?.DataContext;
            if (channel == null)
            {
                break;
            }
        }

        return channel;
    }

    private void CellPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (sender is not FrameworkElement source || this._valueEdit || source.DataContext is not ChannelViewModel channel)
        {
            return;
        }

        var container = source.Parent as FrameworkElement;
        switch (e.Key)
        {
            case Key.Escape:
                // Escape climbs logical parents to the first focusable one and makes it the
                // focused element of the cell's focus scope, taking focus out of the cell.
                while (container != null && !container.Focusable)
                {
                    container = (FrameworkElement)container.Parent;
                }

                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(source), container);
                break;

            case Key.Left:
                this.PreviousChannel(source, channel);
                e.Handled = true;
                break;

            case Key.Up:
                // Up and Down use directional navigation to reach the neighbouring row, then
                // MoveHelper walks right to the same channel index so the column is kept; if focus
                // did not land on a ListBoxItem, MoveHelper leaves it where it is.
                source.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                MoveHelper(channel);
                e.Handled = true;
                break;

            case Key.Right:
                this.NextChannel(source, channel);
                e.Handled = true;
                break;

            case Key.Down:
                source.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                MoveHelper(channel);
                e.Handled = true;
                break;
        }
    }

    private void PreviousChannel(FrameworkElement source, ChannelViewModel channel)
    {
        // Directional Left works inside a row; at the left edge, the logical Previous (tab order)
        // step leaves the row. The channel that then has focus is selected, and a non-channel
        // target is ignored by SelectChannel.
        source.MoveFocus(new TraversalRequest(channel.CanMoveLeft ? FocusNavigationDirection.Left : FocusNavigationDirection.Previous));
        var newSource = Keyboard.FocusedElement as FrameworkElement;
        this.SelectChannel(newSource?.DataContext as ChannelViewModel);
    }

    private void NextChannel(FrameworkElement source, ChannelViewModel channel)
    {
        // Inside a row, focus walks right to the next index; at the row's end, the logical Next
        // step moves on instead.
        if (channel.CanMoveRight)
        {
            MoveHelper(source, channel.Index + 1);
        }
        else
        {
            source.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        var newSource = Keyboard.FocusedElement as FrameworkElement;
        this.SelectChannel(newSource?.DataContext as ChannelViewModel);
    }

    private void CellPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Only the sign of Delta matters: positive runs one increase, and zero or negative runs
        // one decrease, whatever the wheel distance. Marking the event handled keeps the list from
        // scrolling.
        var channel = (ChannelViewModel)((TextBox)sender).DataContext;
        if (e.Delta > 0)
        {
            this._sceneViewModel.IncreaseValueCommand.Command.Execute(channel);
        }
        else
        {
            this._sceneViewModel.DecreaseValueCommand.Command.Execute(channel);
        }

        e.Handled = true;
    }

    private void ChannelVmMouseUp(object sender, MouseButtonEventArgs e)
    {
        // Only left clicks select; clicks are ignored while editing, and when they start on an HSV
        // or colour temperature slider, so using a slider does not reselect its channel.
        if (e.ChangedButton != MouseButton.Left ||
            this._valueEdit ||
            e.Source is HsvSlider or ColorTemperatureSlider)
        {
            return;
        }

        var element = sender as FrameworkElement;
        this.SelectChannel(element?.DataContext as ChannelViewModel);
    }

    private void DaliHeaderBoxMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (((FrameworkElement)sender)?.DataContext is not ChannelViewModel channel)
        {
            return;
        }

        // The clicked header updates the current scene index and the channel selection (with Ctrl
        // and Shift state) before focus is moved into the device list.
        this.UpdateCurrentScene(channel.Index);
        this._sceneViewModel.SelectedChannels.ProcessUserHit(channel, IsCtrlPressed, IsShiftPressed);

        if (this.DaliInputDevicesListBox.Items.Count <= 0)
        {
            return;
        }

        // Go into the visual tree and find the list box item they clicked.
        DependencyObject? source = this.DaliInputDevicesListBox;
        // Follows the first-child chain down from the list box until a ListBoxItem or a leaf is
        // reached, so it finds the first realised item, not necessarily the clicked one.
        while (VisualTreeHelper.GetChildrenCount(source) > 0 && (source is not ListBoxItem && source != null))
        {
            source = VisualTreeHelper.GetChild(source, 0);
        }

        if (source is ListBoxItem listBoxItem)
        {
            // Wire up keyboard focus.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(listBoxItem), listBoxItem);
            Keyboard.Focus(listBoxItem);
            // From that item, MoveHelper walks right to the text box with the clicked channel's
            // index, and SelectAll lets typing replace its value.
            MoveHelper(channel);

            // Select all for direct value editing.
            (Keyboard.FocusedElement as TextBox)?.SelectAll();
        }
    }

    /// <summary>Determine if the value is valid or not.</summary>
    /// <param name="value">The string value of the number.</param>
    /// <returns>True if the text was valid.</returns>
    private bool IsTextValid(string value)
    {
        if (this.UsePercentage)
        {
            // Only the newly typed chunk is checked, not the whole resulting text. In percentage
            // mode a lone "." or digits with a decimal point (invariant culture) pass, so "-" is
            // rejected. Otherwise the chunk must parse as a byte (0–255) in the current culture.
            return value == "." || double.TryParse(value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out _);
        }

        return byte.TryParse(value, out _);
    }

    private void ListBoxPreviewKeyDown(object sender, KeyEventArgs e)
    {
        switch (e.Key)
        {
            // Left on a row item itself, not a cell, moves to the neighbouring row and enters its
            // last text box. Right enters this row's first text box. The key is handled even when
            // no text box is found.
            case Key.Left when e.OriginalSource is ListBoxItem listBoxItem:
                listBoxItem.MoveFocus(new TraversalRequest(FocusNavigationDirection.Left));
                var lastChild = GetLastTextBoxChild((Keyboard.FocusedElement as FrameworkElement)!);
                if (lastChild != null)
                {
                    this.SelectChannel((ChannelViewModel)lastChild.DataContext);
                    Keyboard.Focus(lastChild);
                }

                e.Handled = true;

                break;

            case Key.Right when e.OriginalSource is ListBoxItem listBoxItem:
                var firstChild = GetFirstTextBoxChild(listBoxItem);
                if (firstChild != null)
                {
                    this.SelectChannel((ChannelViewModel)firstChild.DataContext);
                    Keyboard.Focus(firstChild);
                }

                e.Handled = true;
                break;
        }
    }

    private void ListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (this._updatingListBoxSelection)
        {
            return;
        }

        this._updatingListBoxSelection = true;
        if (this._sceneViewModel != null)
        {
            // Removals are applied first; the list is then reused as a scratch buffer for
            // additions.
            var removedItems = new List<DeviceViewModel>();
            for (var i = 0; i < e.RemovedItems.Count; i++)
            {
                if (e.RemovedItems[i] is DeviceViewModel removedItem)
                {
                    removedItems.Add(removedItem);
                }
            }

            this._sceneViewModel.SelectedDevices.RemoveRange(removedItems);
            removedItems.Clear();

            // The selected devices in the listbox may not be present in the collection. Take the selected devices to
            // sync the available items.
            if (e.AddedItems.Count > 0)
            {
                // With nothing selected yet, added devices go in in the order the event reports
                // them.
                if (this._sceneViewModel.SelectedDevices.Count == 0)
                {
                    for (var i = 0; i < e.AddedItems.Count; i++)
                    {
                        if (e.AddedItems[i] is DeviceViewModel addedItem)
                        {
                            removedItems.Add(addedItem);
                        }
                    }

                    this._sceneViewModel.SelectedDevices.AddRange(removedItems);
                    removedItems.Clear();
                }
                else
                {
                    // Need to add more intensively. Use everything we know about the initial list.
                    var addedItemsIndex = 0;
                    var addedItem = (e.AddedItems[addedItemsIndex] as DeviceViewModel)!;
                    var selectedItemsIndex = 0;
                    var selectedItem = this._sceneViewModel.SelectedDevices[selectedItemsIndex];
                    var maxItemsIndex = this._sceneViewModel.SelectedDevices.Count;

                    // Where we will insert into collection.
                    var storedIndex = 0;
                    foreach (var item in this._sceneViewModel.Devices)
                    {
                        // Keep going if we find any selectedItems intersecting.
                        if (ReferenceEquals(item, addedItem))
                        {
                            this._sceneViewModel.SelectedDevices.Insert(storedIndex, addedItem);
                            storedIndex += 1;
                            addedItemsIndex += 1;

                            if (addedItemsIndex >= e.AddedItems.Count)
                            {
                                // This early return skips the reset at the end, so it must clear
                                // the guard itself.
                                this._updatingListBoxSelection = false;
                                return;
                            }

                            addedItem = (e.AddedItems[addedItemsIndex] as DeviceViewModel)!;
                        }

                        // Knowing the index we started adding elements before, just put us at the end of the new insertions.
                        if (ReferenceEquals(item, selectedItem))
                        {
                            selectedItemsIndex += 1;
                            if (selectedItemsIndex < maxItemsIndex)
                            {
                                // Existing entries have moved right by the number inserted so far.
                                // Example: SelectedDevices [B, D], Devices [A, B, C, D], added [A,
                                // C]. A goes in at 0, giving [A, B, D]. B matches with deviation
                                // 1, so the next existing item is [2] = D. C goes in at 2, and the
                                // method returns.
                                var deviation = this._sceneViewModel.SelectedDevices.Count - maxItemsIndex;
                                selectedItem = this._sceneViewModel.SelectedDevices[selectedItemsIndex + deviation];
                            }
                            else
                            {
                                selectedItem = null;
                            }

                            storedIndex += 1;
                        }
                    }
                }
            }
        }

        this._updatingListBoxSelection = false;
    }

    private void SceneEditorViewDataContextChanged(
        object sender,
        DependencyPropertyChangedEventArgs e)
    {
        // The old view model is unsubscribed so its later collection changes no longer reach this
        // list box.
        this.DaliCategoriesList.DataContext = null;

        if (this._sceneViewModel != null)
        {
            this._sceneViewModel.SelectedDevices.CollectionChanged -= this.SelectedDevicesOnCollectionChanged;
        }

        this._sceneViewModel = (this.DataContext as SceneViewModel)!;

        if (this._sceneViewModel != null)
        {
            this._sceneViewModel.SelectedDevices.CollectionChanged += this.SelectedDevicesOnCollectionChanged;
            // The view model receives the current UsePercentage, which the change callback could
            // not deliver before it existed. The live preview is reset to index 0, and commands
            // run only if the control is already visible.
            this._sceneViewModel.HandleUseIntensityChanged(this.UsePercentage);
            this._livePreviewSceneChanged?.Invoke(this, new ValueEventArgs<int>(0));
            if (this.IsVisible)
            {
                this._sceneViewModel.ExecuteCommands();
            }
        }

        if (this._sceneViewModel is { IsDaliScene: true, DeviceTypeCategories.Count: > 0 })
        {
            // The category list is bound to a one-element list holding the first category's
            // accordion; Hidden, unlike Collapsed, keeps its layout space.
            this.DaliCategoriesList.DataContext = new List<DeviceViewModel> { this._sceneViewModel.DeviceTypeCategories[0].GetFirstAccordion() };
            this.DaliCategoriesList.Visibility = Visibility.Visible;
            this.InvalidateMeasure();
        }
        else
        {
            this.DaliCategoriesList.Visibility = Visibility.Hidden;
        }
    }

    private void SelectedDevicesOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (this._updatingListBoxSelection)
        {
            return;
        }

        this._updatingListBoxSelection = true;
        // Only Add and Reset are mirrored into the list box: Add selects each new device and
        // scrolls to the first one, and Reset rebuilds the whole selection from SelectedDevices.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                var newItems = e.NewItems!;
                foreach (DeviceViewModel newItem in newItems)
                {
                    this.DaliInputDevicesListBox.SelectedItems.Add(newItem);
                }

                if (newItems.Count > 0)
                {
                    this.DaliInputDevicesListBox.ScrollIntoView(newItems[0]);
                }

                break;
            case NotifyCollectionChangedAction.Reset:
                this.DaliInputDevicesListBox.SelectedItems.Clear();
                foreach (DeviceViewModel selectedItem in this._sceneViewModel.SelectedDevices)
                {
                    this.DaliInputDevicesListBox.SelectedItems.Add(selectedItem);
                }

                break;
        }

        this._updatingListBoxSelection = false;
    }

    private void SelectChannel(ChannelViewModel? channelViewModel)
    {
        if (channelViewModel != null)
        {
            this.UpdateCurrentScene(channelViewModel.Index);
            // The Tab key state is passed along so selection by tabbing can be told apart from
            // clicks.
            this._sceneViewModel.SelectedChannels.MouseUpStealFocus(channelViewModel, IsCtrlPressed, IsShiftPressed, Keyboard.IsKeyDown(Key.Tab));
        }
    }

    private void UpdateCurrentScene(int channelIndex)
    {
        // The value stored here is the selected channel's index.
        this.CurrentSceneIndex = channelIndex;
        if (this._sceneViewModel.IsDaliScene)
        {
            this._livePreviewSceneChanged?.Invoke(this, new ValueEventArgs<int>(channelIndex));
        }
    }

    private void TextBoxDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // Stop any delegates from firing.
        this._valueEdit = true;
    }

    private void TextBoxGotFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        if (sender is TextBox element)
        {
            var container = VisualTreeHelper.GetParent(element);
            // Scrolling starts from the text box's visual parent; the caret is reset and the text
            // selected, so typing replaces the value.
            EnsureVisible(container);
            element.CaretIndex = 0;
            element.SelectAll();
        }
    }

    /// <summary>
    ///   Find the ancestor listbox item, then traverse up until we find the virtualizing wrap panel, then tell the
    ///   wrap panel to make the item visible.
    /// </summary>
    private static void EnsureVisible(DependencyObject? source)
    {
        // Climbing stops at the first VirtualizingWrapPanel or at the root; the nearest
        // ListBoxItem seen on the way up is the item passed to the panel.
        var listBoxItem = source as ListBoxItem;
        while (source != null)
        {
            if (listBoxItem == null)
            {
                listBoxItem = source as ListBoxItem;
            }

            if (source is VirtualizingWrapPanel wrapPanel)
            {
                wrapPanel.MakeVisible(listBoxItem!, Rect.Empty);
                break;
            }

            source = VisualTreeHelper.GetParent(source);
        }
    }

    private void TextBoxLostFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        ((sender as TextBox)?.DataContext as ChannelViewModel)?.EndEdit();
        this._valueEdit = false;
    }

    private void TextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // Marking rejected input handled stops it from being inserted into the text box.
        e.Handled = !this.IsTextValid(e.Text);
    }

    /// <summary>A device row's cells show its channels (which bindings cannot reach: they are internal).</summary>
    private void ChannelsDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        ((ItemsControl)sender).ItemsSource = (e.NewValue as DeviceViewModel)?.Channels;
    }

    private void ChannelFullClick(object sender, RoutedEventArgs e)
    {
        // The click handlers expect the sender's DataContext to be a ChannelViewModel and pass it
        // straight to the matching view-model command or method.
        this._sceneViewModel.ChannelFullCommand.Execute((ChannelViewModel)((FrameworkElement)sender).DataContext);
    }

    private void ChannelZeroClick(object sender, RoutedEventArgs e)
    {
        this._sceneViewModel.ChannelZeroCommand.Execute((ChannelViewModel)((FrameworkElement)sender).DataContext);
    }

    private void TouchDeviceClick(object sender, RoutedEventArgs e)
    {
        this._sceneViewModel.TouchDevice((ChannelViewModel)((FrameworkElement)sender).DataContext);
    }

    private void UntouchDevicesClick(object sender, RoutedEventArgs e)
    {
        this._sceneViewModel.UntouchSelectedDevices((ChannelViewModel)((FrameworkElement)sender).DataContext);
    }

    private void CellGotFocus(object sender, RoutedEventArgs e)
    {
        // Selection follows keyboard focus; a focused element without a channel data context
        // leaves the selection as it is.
        var channelViewModel = (sender as FrameworkElement)?.DataContext as ChannelViewModel;
        this.SelectChannel(channelViewModel);
    }
}
