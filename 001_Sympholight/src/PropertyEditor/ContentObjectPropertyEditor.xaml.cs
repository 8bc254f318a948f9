/*
 * Hosts a property grid whose rows come from a GenericDataFactory built over a
 * GenericPropertyFilter, and exposes filter text, identifier display and the edited objects as
 * dependency properties. Setting Subject or Subjects first commits any pending edit through
 * FocusReset, then clears the other selection mode in both the factory and the grid before
 * assigning the new one, so factory and grid hold the same selection. Changes to the filter text
 * or the identifier switch are pushed into the factory and followed by a grid refresh, and the
 * factory can ask for a refresh itself through RefreshNeeded. Context menu openings on grid items
 * are re-raised to outside listeners with this control as sender.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.PropertyGrid;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using ActiproSoftware.Windows.Media;
using log4net;
using Sympholight.Core;

namespace Sympholight.PropertyEditor
{
    /// <summary>
    /// ContentObjectPropertyEditor.xaml の相互作用ロジック
    /// </summary>
    public partial class ContentObjectPropertyEditor
    {
        /// <summary>
        /// Default is an empty string; each change goes to HandleFilterChanged, which forwards the
        /// text to the data factory and refreshes the grid.
        /// </summary>
        public static readonly DependencyProperty FilterTextProperty =
            DependencyProperty.Register("샵䁂潧獕䭯汆ⰗⰗ渠⹩畝汴灩敬", typeof(string), typeof(ContentObjectPropertyEditor),
                new FrameworkPropertyMetadata(string.Empty, HandleFilterChanged));

        public static readonly DependencyProperty IsGridExpandedProperty =
            DependencyProperty.Register("샵䁂潧獕䭯汆ⰗⰗ渠䥯癳慬摩㩟漠敮耠攠灸湡敤㩤汢敯敬­琊",
                typeof(bool),
                typeof(ContentObjectPropertyEditor));

        public static readonly DependencyProperty IsGridSortedProperty =
            DependencyProperty.Register("샵䁂潧獕䭯汆ⰗⰗ渠䥯癳慬摩㩟漠敮琠散潧楮敺䭤猠牯整의浟爠畳整刻慵敬浶湥­渊",
                typeof(bool),
                typeof(ContentObjectPropertyEditor));

        public static readonly DependencyProperty ShowIdentifierProperty =
            DependencyProperty.Register("샵䁂潧獕䭯汆ⰗⰗ渠䥯癳慬摩㩟漠敮猠栠睯摉湥品敩楦乥浡別湯整敶瑮剃慬扬慥­攊",
                typeof(bool),
                typeof(ContentObjectPropertyEditor),
                new FrameworkPropertyMetadata(false,
                    HandleShowIdentifierChanged));

        /// <summary>
        /// No default is given, so it starts null; each change is routed to the Subjects setter,
        /// which makes binding this property the way to drive the grid from outside.
        /// </summary>
        public static readonly DependencyProperty SelectedObjectsProperty =
            DependencyProperty.Register("샵䁂潧獕䭯汆ⰗⰗ渠彩瑡汥敖. 묟㱐ⱃ语愠砠ⱃ届」璕洀e", typeof(IEnumerable),
                typeof(ContentObjectPropertyEditor),
                new FrameworkPropertyMetadata(HandleSelectedObjectsChanged));

        private readonly GenericDataFactory _dataFactory;

        private readonly GenericPropertyFilter _propertyFilter;

        #region - Constructors -

        /// <summary>
        /// コンストラクター
        /// </summary>
        public ContentObjectPropertyEditor()
        {
            // InitializeComponent runs before _dataFactory is assigned, so a property callback
            // fired while the markup loads finds it null; the instance handlers check for that.
            InitializeComponent();
            IsExpandedGrid = true;
            IsSortedGrid = true;

            // The filter is created first because the factory is built from it through
            // PropertyFilter, which returns this same instance.
            _propertyFilter = new GenericPropertyFilter();
            _dataFactory = new GenericDataFactory(PropertyFilter);
            // From here on the grid takes its rows from the factory and picks value templates
            // through ExtendedValueTemplateSelector.
            PropGrid.DataFactory = _dataFactory;
            PropGrid.ValueTemplateSelector = new ExtendedValueTemplateSelector(PropGrid);

            // A RefreshNeeded raised by the factory refreshes the grid through
            // FactoryRefreshNeeded.
            _dataFactory.RefreshNeeded += FactoryRefreshNeeded;
            PropGrid.ItemContextMenuOpening += EffectPropGridItemContextMenuOpening;
        }

        #endregion

        #region - Propertyes -

        public string FilterText
        {
            get => (string)GetValue(FilterTextProperty);
            set => SetValue(FilterTextProperty, value);
        }

        public bool IsExpandedGrid
        {
            get => (bool)GetValue(IsGridExpandedProperty);
            set => SetValue(IsGridExpandedProperty, value);
        }

        public bool IsSortedGrid
        {
            get => (bool)GetValue(IsGridSortedProperty);
            set => SetValue(IsGridSortedProperty, value);
        }

        public IEnumerable SelectedObjects
        {
            get => (IEnumerable)GetValue(SelectedObjectsProperty);
            set => SetValue(SelectedObjectsProperty, value);
        }

        public bool ShowIdentifier
        {
            get => (bool)GetValue(ShowIdentifierProperty);
            set => SetValue(ShowIdentifierProperty, value);
        }

        public GenericPropertyFilter PropertyFilter => _propertyFilter;

        public object Subject
        {
            get => PropGrid.SelectedObject;
            set
            {
                // Commits the edit in progress while the old object is still selected, so a value
                // still being typed is pushed to the object it was typed for before the selection
                // changes.
                FocusReset();
                // Multi-selection is cleared in both factory and grid before the single object is
                // set, so neither holds both modes at once.
                _dataFactory.SetMainSubjects(null);
                PropGrid.SelectedObjects = null;
                _dataFactory.SetMainSubject(value);
                PropGrid.SelectedObject = value;
            }
        }

        public IEnumerable Subjects
        {
            get => PropGrid.SelectedObjects;
            set
            {
                FocusReset();
                _dataFactory.SetMainSubject(null);
                PropGrid.SelectedObject = null;
                _dataFactory.SetMainSubjects(value);
                // An IList is passed through as is; any other sequence is copied into a new List,
                // and null stays null, which clears the selection.
                PropGrid.SelectedObjects = value as IList ?? value?.Cast<object>().ToList();
            }
        }

        public PropertyGrid PropGrid => PropGrid1;

        #endregion

        #region - Events -

        public event EventHandler<ContextMenuItemRoutedEventArgs> ItemContextMenuOpening;

        #endregion

        #region - Methods -
        public void RegisterFactory(SpecificTypeDataFactory factory) => _dataFactory.RegisterFactory(factory);

        public void Refresh() => PropGrid.Refresh();

        public void Refresh(PropertyRefreshBehavior behavior) => PropGrid.Refresh(behavior);

        private void FactoryRefreshNeeded(object sender, EventArgs e) => PropGrid.Refresh();

        private void HandleShowIdentifierChanged()
        {
            // The null check covers callbacks that fire before the constructor has created the
            // factory, such as a value set in markup.
            if (_dataFactory != null)
            {
                _dataFactory.SetShowIdentifier(ShowIdentifier);
                PropGrid.Refresh();
            }
        }

        private void HandleFilterChanged()
        {
            if (_dataFactory != null)
            {
                _dataFactory.SetFilter(FilterText);
                PropGrid.Refresh();
            }
        }

        /// <summary>
        /// Dependency property callbacks are static, so these wrappers cast the sender back to the
        /// editor and call the instance handler.
        /// </summary>
        private static void HandleShowIdentifierChanged(object sender, DependencyPropertyChangedEventArgs e) =>
            ((ContentObjectPropertyEditor)sender).HandleShowIdentifierChanged();

        private static void HandleFilterChanged(object sender, DependencyPropertyChangedEventArgs e) =>
            ((ContentObjectPropertyEditor)sender).HandleFilterChanged();

        /// <summary>
        /// A null new value reaches the Subjects setter and clears the selection in both the
        /// factory and the grid.
        /// </summary>
        private static void HandleSelectedObjectsChanged(object sender, DependencyPropertyChangedEventArgs e) =>
            ((ContentObjectPropertyEditor)sender).Subjects = (IEnumerable)e.NewValue;

        #endregion

        #region - Handlers -

        /// <summary>
        /// Re-raises the grid's event with this editor as sender, passing the same arguments so
        /// handlers see the same item and menu.
        /// </summary>
        private void EffectPropGridItemContextMenuOpening(object sender, ContextMenuItemRoutedEventArgs e) =>
            ItemContextMenuOpening?.Invoke(this, e);

        /// <summary>
        /// Marking the event handled stops the double-click from routing any further.
        /// </summary>
        private void FakeHandleDoubleClick(object sender, MouseButtonEventArgs e) => e.Handled = true;

        private void OnValidationError(object sender, ValidationErrorEventArgs e)
        {
            // Only added errors are logged; the Removed notification sent when an error clears is
            // ignored.
            if (e.Action == ValidationErrorEventAction.Added)
                LogManager.GetLogger(GetType()).Warn(e.Error.ErrorContent);
        }

        /// <summary>
        /// Moves the grid out of an in-progress edit before the selection changes: a focused
        /// accessor item needs nothing done, a focused TextBox with a Text binding has its value
        /// pushed to the source, and any other focused element hands focus to its enclosing
        /// accessor item.
        /// </summary>
        private void FocusReset()
        {
            // The focus scope can reach beyond the grid, so the focused element need not be inside
            // it; then no accessor ancestor is found and nothing happens.
            var scope = FocusManager.GetFocusScope(PropGrid);
            if (scope == null) return;
            var element = FocusManager.GetFocusedElement(scope);
            if (element == null || element is PropertyGridDataAccessorItem) return;
            if (element is TextBox textBox)
            {
                var binding = textBox.GetBindingExpression(TextBox.TextProperty);
                if (binding != null)
                {
                    binding.UpdateSource();
                    // Returning here leaves focus where it is; only the value is committed.
                    return;
                }
            }

            if (element is DependencyObject dependencyObject)
            {
                (VisualTreeHelperExtended.GetAncestor(dependencyObject, typeof(PropertyGridDataAccessorItem))
                    as PropertyGridDataAccessorItem)?.Focus();
            }
        }

        #endregion
    }
}
