/*
 * Defines an attached HasFocus flag that moves focus to a control when it becomes true, so a
 * binding can drive focus. The callback acts only for a Control that is initialized, visible and
 * enabled, with non-NaN actual size, and only on its dispatcher thread. Text boxes receive
 * Keyboard.Focus and other controls receive Focus(). Exceptions are swallowed.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Sympholight.Workflow.View
{
  public static class FocusBehavior
  {
    /// <summary>
    /// Defaults to false. The callback runs only when the value changes, so setting true twice in a
    /// row focuses only once.
    /// </summary>
    public static readonly DependencyProperty HasFocusProperty =
      DependencyProperty.RegisterAttached("HasFocus", typeof(bool), typeof(FocusBehavior),
                                           new UIPropertyMetadata(false, OnHasFocusPropertyChanged));

    public static bool GetHasFocus(DependencyObject depObject)
    {
      return (bool)depObject.GetValue(HasFocusProperty);
    }

    public static void SetHasFocus(DependencyObject depObject, bool value)
    {
      depObject.SetValue(HasFocusProperty, value);
    }

    static void OnHasFocusPropertyChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs e)
    {
      var control = depObject as Control;
      if (control != null && control.IsInitialized
                          && control.IsVisible && control.IsEnabled
                          && !double.IsNaN(control.ActualHeight)
                          && !double.IsNaN(control.ActualWidth))
        if (control.IsInitialized)
          if (e.NewValue is bool && (bool)e.NewValue)
            try
            {
              // On any other thread nothing happens, because the call is not marshalled to the
              // dispatcher.
              if (control.Dispatcher.CheckAccess())
              {
                if (control is TextBox)
                {
                  Keyboard.Focus(control);
                }
                else
                  control.Focus();
              }
            }
            catch (Exception)
            {
            }
    }
  }
}
