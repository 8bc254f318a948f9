/*
 * Combines a search box (PART_SearchBox) with a list (PART_AvailableSignalFlags) and exposes
 * items, template, selection, filter text and list height as dependency properties. Keyboard
 * handlers pass focus between the two parts: the move-down command moves from the box to the first
 * item, Tab on the first item returns to the box, and Enter in the list is re-raised on the box.
 * When the control becomes visible, the box is focused after pending dispatcher work. When focus
 * leaves the whole control, a bubbling LostKeyboardFocusWithin event is raised.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using ActiproSoftware.Windows.Extensions;

namespace Sympholight.Workflow.View
{
  /// <summary>
  /// Interaction logic for FilterListBox.xaml
  /// </summary>
  public partial class FilterListBox : UserControl
  {
    /// <summary>
    /// Two-way by default with a PropertyChanged trigger, so a binding on FilterText pushes each
    /// change to its source instead of waiting for lost focus.
    /// </summary>
    public static readonly DependencyProperty FilterTextProperty = DependencyProperty.Register(
        "FilterText",
        typeof(string),
        typeof(FilterListBox),
        new FrameworkPropertyMetadata
        {
          BindsTwoWayByDefault = true,
          DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
        });
    /// <summary>
    /// Computed by HandleFrameworkElementOnSizeChanged. It is two-way by default so a bound source
    /// receives the computed height.
    /// </summary>
    public static readonly DependencyProperty ListBoxHeightProperty = DependencyProperty.Register(
        "ListBoxHeight",
        typeof(double),
        typeof(FilterListBox),
        new FrameworkPropertyMetadata
        {
          BindsTwoWayByDefault = true,
          DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
        });
    public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
        "ItemsSource",
        typeof(IEnumerable),
        typeof(FilterListBox));
    public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(
        "ItemTemplate",
        typeof(DataTemplate),
        typeof(FilterListBox));
    /// <summary>
    /// No metadata is given, so the default is 0 (the int default), not -1 as on a ListBox.
    /// </summary>
    public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register(
        "SelectedIndex",
        typeof(int),
        typeof(FilterListBox));
    public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
        "SelectedItem",
        typeof(object),
        typeof(FilterListBox));
    /// <summary>
    /// Bubbles, so any ancestor can handle it. It is raised only from RaiseLostKeyboardFocusWithin.
    /// </summary>
    public static readonly RoutedEvent LostKeyboardFocusWithinEvent = EventManager.RegisterRoutedEvent(
      "LostKeyboardFocusWithin",
      RoutingStrategy.Bubble,
      typeof(RoutedEventHandler),
      typeof(FilterListBox));

    public FilterListBox()
    {
      this.InitializeComponent();
    }

    public double ListBoxHeight
    {
      get { return (double)GetValue(ListBoxHeightProperty); }
      set { SetValue(ListBoxHeightProperty, value); }
    }

    public string FilterText
    {
      get { return (string)GetValue(FilterTextProperty); }
      set { SetValue(FilterTextProperty, value); }
    }

    public IEnumerable ItemsSource
    {
      get { return (IEnumerable)GetValue(ItemsSourceProperty); }
      set { SetValue(ItemsSourceProperty, value); }
    }

    public DataTemplate ItemTemplate
    {
      get { return (DataTemplate)GetValue(ItemTemplateProperty); }
      set { SetValue(ItemTemplateProperty, value); }
    }

    public int SelectedIndex
    {
      get { return (int)GetValue(SelectedIndexProperty); }
      set { SetValue(SelectedIndexProperty, value); }
    }

    public object SelectedItem
    {
      get { return GetValue(SelectedItemProperty); }
      set { SetValue(SelectedItemProperty, value); }
    }

    public event RoutedEventHandler LostKeyboardFocusWithin
    {
      add { AddHandler(LostKeyboardFocusWithinEvent, value); }
      remove { RemoveHandler(LostKeyboardFocusWithinEvent, value); }
    }

    /// <summary>
    /// Attached-style accessor that reads ItemTemplateProperty from any UIElement, not only from
    /// this control.
    /// </summary>
    public static DataTemplate GetItemTemplate(UIElement element)
    {
      return (DataTemplate)element.GetValue(ItemTemplateProperty);
    }

    public static void SetItemTemplate(UIElement element, DataTemplate value)
    {
      element.SetValue(ItemTemplateProperty, value);
    }

    /// <summary>
    /// Acts only when the command comes from the text box and the list has items. Selecting index 0
    /// and then focusing its generated container puts keyboard focus on the first item. Handled
    /// stops further processing of the command.
    /// </summary>
    private void MoveFocusDownExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      if (e.OriginalSource is TextBox && this.PART_AvailableSignalFlags.Items.Count > 0)
      {
        this.PART_AvailableSignalFlags.SelectedIndex = 0;
        Keyboard.Focus((FrameworkElement)this.PART_AvailableSignalFlags.ItemContainerGenerator.ContainerFromIndex(0));
        e.Handled = true;
      }
    }

    private void RaiseLostKeyboardFocusWithin()
    {
      var routedEventArgs = new RoutedEventArgs(LostKeyboardFocusWithinEvent);
      RaiseEvent(routedEventArgs);
    }

    /// <summary>
    /// Tab on item 0 returns to the search box, while Tab on any later item moves nowhere. Enter
    /// re-raises the same event args on the box so its handlers see the key. Every key is marked
    /// handled, whatever it was.
    /// </summary>
    private void HandleAvailableSignalFlagsKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Tab && this.PART_AvailableSignalFlags.SelectedIndex == 0)
      {
        Keyboard.Focus(this.PART_SearchBox);
      }
      else if (e.Key == Key.Enter)
      {
        this.PART_SearchBox.RaiseEvent(e);
      }

      e.Handled = true;
    }

    /// <summary>
    /// Re-raises the double-click from the control itself so listeners on FilterListBox receive it.
    /// </summary>
    private void HandleAvailableSignalFlagsMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      this.RaiseEvent(e);
    }

    private void HandleIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if ((bool)e.NewValue)
      {
        // Input priority runs after pending layout, render and data-binding work, so focus is
        // requested once the newly visible control has been processed.
        this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(ShowFocus));
      }
    }

    private void ShowFocus()
    {
      //Invoke the right code to actually focus the disaster that is the FilterListBox
      this.PART_SearchBox.Focus();
      // Focus sets logical focus, and Keyboard.Focus also moves keyboard focus to the box.
      Keyboard.Focus(this.PART_SearchBox);
    }

    private void HandleTextBoxGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      // Puts the caret after the last character. For example, text "abc" gives CaretIndex 3, so
      // typing appends to the filter.
      this.PART_SearchBox.CaretIndex = this.PART_SearchBox.Text.Length;
    }

    private void HandleIsKeyboardFocusWithinChanged(object sender,
        DependencyPropertyChangedEventArgs e)
    {
      // Only the true-to-false transition raises the event, that is, when focus leaves the box,
      // the list and all their children.
      if (!(bool)e.NewValue)
      {
        RaiseLostKeyboardFocusWithin();
      }
    }

    private void HandleFrameworkElementOnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      if (e.HeightChanged)
      {
        // If the box reports height 0, 22 is used instead. For example, MaxHeight 300 gives
        // ListBoxHeight 278. With the default MaxHeight of infinity, the result is infinity as
        // well.
        var searchBoxHeight = this.PART_SearchBox.GetCurrentSize().Height;
        if (searchBoxHeight == 0) searchBoxHeight = 22;
        this.ListBoxHeight = this.MaxHeight - searchBoxHeight;
      }
    }

  }
}
