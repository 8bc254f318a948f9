using System;
using System.Windows;
using System.Windows.Controls;

namespace Sympholight.Common.UserControls
{
    /// <summary>
    /// Pages through a list of pages numbered from 1: a back button, the page shown as
    /// "current / count", and a forward button. The current page stays within 1..PageCount.
    /// </summary>
    public class PagingControl : UserControl
    {
        public static readonly DependencyProperty CurrentPageProperty = DependencyProperty.Register(
            "CurrentPage", typeof(int), typeof(PagingControl), new FrameworkPropertyMetadata(1, HandlePageChanged, CoerceCurrentPage));

        public static readonly DependencyProperty PageCountProperty = DependencyProperty.Register(
            "PageCount", typeof(int), typeof(PagingControl), new FrameworkPropertyMetadata(1, HandlePageCountChanged));

        private readonly TextBlock _pageText = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };

        public PagingControl()
        {
            var back = new Button { Content = "<" };
            back.Click += (s, e) => CurrentPage = CurrentPage - 1;
            var forward = new Button { Content = ">" };
            forward.Click += (s, e) => CurrentPage = CurrentPage + 1;

            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(back);
            panel.Children.Add(_pageText);
            panel.Children.Add(forward);
            Content = panel;
            UpdatePageText();
        }

        public int CurrentPage
        {
            get { return (int)GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }

        public int PageCount
        {
            get { return (int)GetValue(PageCountProperty); }
            set { SetValue(PageCountProperty, value); }
        }

        private static object CoerceCurrentPage(DependencyObject d, object value)
        {
            var control = (PagingControl)d;
            return Math.Max(1, Math.Min((int)value, Math.Max(1, control.PageCount)));
        }

        private static void HandlePageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PagingControl)d).UpdatePageText();
        }

        private static void HandlePageCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(CurrentPageProperty);
            ((PagingControl)d).UpdatePageText();
        }

        private void UpdatePageText()
        {
            _pageText.Text = CurrentPage + " / " + Math.Max(1, PageCount);
        }
    }
}
