/*
 * Holds two cascading lists, First and Second, and moves the space between them so that the second
 * list only gets room once the first list has something beyond its first entry. Width1 and Width2
 * carry that split. The Loaded, IsVisibleChanged and first-list selection handlers each recompute
 * them from ActualWidth. The selection handlers pass changes on through Item1SelectionChanged and
 * Item2SelectionChanged. A change in the first list sends Second back to its first entry after
 * subscribers have been told, so the two lists always restart together.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Sympholight.Common.UserControls
{
    /// <summary>
    /// Lógica de interacción para CascadingComboBoxUserControl.xaml
    /// </summary>
    public partial class CascadingComboBoxUserControl : UserControl
    {
        /// <summary>
        /// Hooks the layout handlers first. It then sets both indexes to 0 and both items to null
        /// before InitializeComponent, which replaces the -1 index defaults registered below.
        /// </summary>
        public CascadingComboBoxUserControl()
        {
            // Captured by the IsVisibleChanged handler so the first visibility change collapses
            // the first list before the selection reset below widens it again.
            bool firstLoad = true;
            // On load, the first list takes the whole measured width and the second none, and the
            // first list is sent to its first entry.
            Loaded += (s, e) =>
            {
                Width1 = ActualWidth;
                Width2 = 0;
                First.SelectedIndex = 0;
            };

            // Runs on every visibility change, whether showing or hiding. Each time, the second
            // list is collapsed and the first list is reset to its first entry.
            IsVisibleChanged += (s, e) =>
            {
                if (firstLoad)
                {
                    Width1 = 0;
                    firstLoad = false;
                }
                else
                {
                    Width1 = ActualWidth;
                }

                Width2 = 0;
                // Setting an index that is already selected raises no selection change, so the
                // full width is restored here.
                if (First.SelectedIndex == 0)
                {
                    Width1 = ActualWidth;
                }
                First.SelectedIndex = 0;
            };

            SelectedIndex1 = 0;
            SelectedItem1 = null;
            SelectedIndex2 = 0;
            SelectedItem2 = null;
            InitializeComponent();
        }

        /// <summary>
        /// The default collection in this metadata is one instance, shared by every control of this
        /// type that is not given its own list.
        /// </summary>
        public static readonly DependencyProperty ItemList1Property =
            DependencyProperty.Register("ItemList1", typeof(ObservableCollection<object>),
                typeof(CascadingComboBoxUserControl), new PropertyMetadata(new ObservableCollection<object>()));

        public static readonly DependencyProperty ItemList2Property =
            DependencyProperty.Register("ItemList2", typeof(ObservableCollection<object>),
                typeof(CascadingComboBoxUserControl), new PropertyMetadata(new ObservableCollection<object>()));
        
        /// <summary>
        /// A default of -1 means no selection, but the constructor sets both indexes to 0.
        /// </summary>
        public static readonly DependencyProperty SelectedIndex1Property =
            DependencyProperty.Register("SelectedIndex1", typeof(int),
                typeof(CascadingComboBoxUserControl), new PropertyMetadata(-1));

        public static readonly DependencyProperty SelectedIndex2Property =
            DependencyProperty.Register("SelectedIndex2", typeof(int),
                typeof(CascadingComboBoxUserControl), new PropertyMetadata(-1));

        public static readonly DependencyProperty SelectedItem1Property =
            DependencyProperty.Register("SelectedItem1", typeof(object),
                typeof(CascadingComboBoxUserControl), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedItem2Property =
            DependencyProperty.Register("SelectedItem2", typeof(object),
                typeof(CascadingComboBoxUserControl), new PropertyMetadata(null));

        /// <summary>
        /// The 25 and 75 defaults only hold until Loaded overwrites them from ActualWidth.
        /// </summary>
        public static readonly DependencyProperty Width1Property =
            DependencyProperty.Register("Width1", typeof(double),
                typeof(CascadingComboBoxUserControl), new PropertyMetadata(25.0));

        public static readonly DependencyProperty Width2Property =
            DependencyProperty.Register("Width2", typeof(double),
                typeof(CascadingComboBoxUserControl), new PropertyMetadata(75.0));

        public ObservableCollection<object> ItemList1
        {
            get
            {
                return (ObservableCollection<object>)GetValue(ItemList1Property);
            }
            set
            {
                SetValue(ItemList1Property, value);
            }
        }

        public ObservableCollection<object> ItemList2
        {
            get
            {
                return (ObservableCollection<object>)GetValue(ItemList2Property);
            }
            set
            {
                SetValue(ItemList2Property, value);
            }
        }

        public int SelectedIndex1
        {
            get
            {
                return (int)GetValue(SelectedIndex1Property);
            }
            set
            {
                SetValue(SelectedIndex1Property, value);
            }
        }

        public int SelectedIndex2
        {
            get
            {
                return (int)GetValue(SelectedIndex2Property);
            }
            set
            {
                SetValue(SelectedIndex2Property, value);
            }
        }

        public object SelectedItem1
        {
            get
            {
                return GetValue(SelectedItem1Property);
            }
            set
            {
                SetValue(SelectedItem1Property, value);
            }
        }

        public object SelectedItem2
        {
            get
            {
                return GetValue(SelectedItem2Property);
            }
            set
            {
                SetValue(SelectedItem2Property, value);
            }
        }

        public double Width1
        {
            get
            {
                return (double)GetValue(Width1Property);
            }
            set
            {
                SetValue(Width1Property, value);
            }
        }

        public double Width2
        {
            get
            {
                return (double)GetValue(Width2Property);
            }
            set
            {
                SetValue(Width2Property, value);
            }
        }

        /// <summary>
        /// Both events are raised with the list control itself (First or Second) as sender, not the
        /// sender the handler received.
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs> Item1SelectionChanged;
        public event EventHandler<SelectionChangedEventArgs> Item2SelectionChanged;

        /// <summary>
        /// Recomputes the split from the first list's index, tells subscribers, then resets the
        /// second list.
        /// </summary>
        private void HandleEventOnSelectionChangedInList1(object sender, SelectionChangedEventArgs e)
        {
            // Covers both no selection (-1) and the first entry (0). In either case the first list
            // keeps the full width.
            if (First.SelectedIndex <= 0)
            {
                Width1 = ActualWidth;
                Width2 = 0;
            }
            else
            {
                // Any later entry splits the width 25/75. For example, an ActualWidth of 200 gives
                // Width1 50 and Width2 150.
                Width1 = ActualWidth * 0.25;
                Width2 = ActualWidth - Width1;
            }

            if (Item1SelectionChanged != null)
            {
                Item1SelectionChanged(First, e);
            }

            // Runs after subscribers have handled the first list's change, so the second list
            // starts again at its first entry.
            Second.SelectedIndex = 0;
        }

        /// <summary>
        /// Only forwards the change, re-sent with Second as sender. The widths stay as they are.
        /// </summary>
        private void HandleEventOnSelectionChangedInList2(object sender, SelectionChangedEventArgs e)
        {
            if (Item2SelectionChanged != null)
            {
                Item2SelectionChanged(Second, e);
            }
        }
    }
}
