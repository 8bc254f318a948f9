// Compile-only stand-in for Actipro's property grid: the grid control.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/propgrid", "ActiproSoftware.Windows.Controls.PropertyGrid")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/propgrid", "ActiproSoftware.Windows.Controls.PropertyGrid.Editors")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/propgrid", "ActiproSoftware.Windows.Controls.PropertyGrid.Primitives")]

namespace ActiproSoftware.Windows.Controls.PropertyGrid
{
    /// <summary>Shows and edits the properties of the selected objects, as a tree of rows (the program reads the selected row through TreeView).</summary>
    public class PropertyGrid : TreeView
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(
            nameof(SelectedObject), typeof(object), typeof(PropertyGrid));

        public static readonly DependencyProperty SelectedObjectsProperty = DependencyProperty.Register(
            nameof(SelectedObjects), typeof(IList), typeof(PropertyGrid));

        public static readonly RoutedEvent ItemContextMenuOpeningEvent = EventManager.RegisterRoutedEvent(
            nameof(ItemContextMenuOpening), RoutingStrategy.Bubble, typeof(EventHandler<ContextMenuItemRoutedEventArgs>), typeof(PropertyGrid));

        public object SelectedObject
        {
            get => GetValue(SelectedObjectProperty);
            set => SetValue(SelectedObjectProperty, value);
        }

        public IList SelectedObjects
        {
            get => (IList)GetValue(SelectedObjectsProperty);
            set => SetValue(SelectedObjectsProperty, value);
        }

        /// <summary>Makes the grid's entries for the selected objects.</summary>
        public IDataFactory DataFactory { get; set; } = new TypeDescriptorFactory();

        public DataTemplateSelector ValueTemplateSelector { get; set; }

        public bool IsSortedGrid { get; set; }

        public bool AreCategoriesAutoExpanded { get; set; } = true;

        public Editors.PropertyEditorCollection PropertyEditors { get; } = new Editors.PropertyEditorCollection();

        public event EventHandler<ContextMenuItemRoutedEventArgs> ItemContextMenuOpening
        {
            add => AddHandler(ItemContextMenuOpeningEvent, value);
            remove => RemoveHandler(ItemContextMenuOpeningEvent, value);
        }

        /// <summary>Rebuilds or refreshes the entries.</summary>
        public void Refresh(PropertyRefreshBehavior behavior = PropertyRefreshBehavior.All)
        {
            object[] values = SelectedObjects != null ? new ArrayList(SelectedObjects).ToArray() : SelectedObject != null ? new[] { SelectedObject } : new object[0];
            ItemsSource = DataFactory?.GetDataAccessors(values, new DataFactoryOptions());
        }
    }

    /// <summary>Where an entry sorts among entries of the same name order.</summary>
    public enum PropertyGridSortImportance
    {
        Low
    }

    /// <summary>Tells which entry's context menu is opening.</summary>
    public class ContextMenuItemRoutedEventArgs : RoutedEventArgs
    {
        public ContextMenuItemRoutedEventArgs(RoutedEvent routedEvent, ContextMenu contextMenu, object item)
            : base(routedEvent)
        {
            ContextMenu = contextMenu;
            Item = item;
        }

        public ContextMenu ContextMenu { get; set; }

        public object Item { get; }
    }
}
