/*
 * Ties an Expander to a GridSplitter and to the grid row or column they share. Collapsing shrinks
 * that row or column to Auto and disables the splitter, and expanding restores the cached size and
 * re-enables the splitter. State lives in a static dictionary that gives each expander a small bag
 * holding its definition, cached length and splitter, and gives each splitter a link back to its
 * expander. Attach must run first: it fills the bags, hooks Expanded, Collapsed and DragCompleted,
 * then applies the current expanded state. A finished drag copies the new size into the cache, so
 * the next expand restores the dragged size.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Sympholight.Common.Utils
{
    /// <summary>
    /// Behavior for GridSplitter that allows it to play nicely with Expander components
    /// </summary>
    internal static class ExpanderGridSplitterBehavior
    {
        private static readonly String DefinitionKey = "RelatedDefinition";
        private static readonly String LengthKey = "CachedLength";
        private static readonly String SplitterKey = "RelatedSplitter";
        private static readonly String ExpanderKey = "RelatedExpander";

        /// <summary>
        /// Keyed by reference to the expander or splitter; an object never passed to Attach has no
        /// entry, and lookups for it return null or default.
        /// </summary>
        private readonly static Dictionary<Object, Dictionary<String, Object>> properties = new Dictionary<object, Dictionary<String, object>>();

        public static void Attach(Expander expander, GridSplitter gridSplitter, ColumnDefinition colDefn)
        {
            Attach(expander, gridSplitter, colDefn, colDefn.Width);
        }

        public static void Attach(Expander expander, GridSplitter gridSplitter, RowDefinition rowDefn)
        {
            Attach(expander, gridSplitter, rowDefn, rowDefn.Height);
        }

        static void Attach(Expander expander, GridSplitter gridSplitter, DefinitionBase colDefn, GridLength splitLen)
        {
            // Store the original sizes and settings
            SetProperty(expander, DefinitionKey, colDefn);
            // The definition's size at attach time seeds the cached length, so Expand has a length
            // to restore before any drag has happened.
            SetProperty(expander, LengthKey, splitLen);
            SetProperty(expander, SplitterKey, gridSplitter);
            // This reverse link lets OnDragCompleted, which receives only the splitter, find the
            // expander and its definition.
            SetProperty(gridSplitter, ExpanderKey, expander);

            // Hook up the handlers
            expander.Expanded += new RoutedEventHandler(OnExpanded);
            expander.Collapsed += new RoutedEventHandler(OnCollapsed);
            gridSplitter.DragCompleted += new DragCompletedEventHandler(OnDragCompleted);

            // Sound a bit clunky, but this call appears to trigger correct sizes for the column definition
            gridSplitter.IsEnabled = expander.IsExpanded;

            // Set the initial dimensions
            if (expander.IsExpanded)
            {
                // Expand and Collapse read the bag, which is why the SetProperty calls above must
                // come first.
                Expand(expander);
            }
            else
            {
                Collapse(expander);
            }
        }

        static void Collapse(Object exp)
        {
            Expander expander = exp as Expander;
            GridSplitter splitter = GetProperty<GridSplitter>(expander, SplitterKey);
            if (splitter != null)
            {
                splitter.IsEnabled = false;
            }

            DefinitionBase defn = GetProperty<DefinitionBase>(expander, DefinitionKey);
            // The private Attach accepts either kind of definition, so the type is tested before
            // Height or Width is set; any other DefinitionBase is left as it is.
            if (defn is RowDefinition)
            {
                (defn as RowDefinition).Height = GridLength.Auto;
            }
            else if (defn is ColumnDefinition)
            {
                (defn as ColumnDefinition).Width = GridLength.Auto;
            }
        }

        static void Expand(Object exp)
        {
            Expander expander = exp as Expander;
            GridLength cachedLen = GetProperty<GridLength>(expander, LengthKey);
            GridSplitter splitter = GetProperty<GridSplitter>(expander, SplitterKey);
            if (splitter != null)
            {
                splitter.IsEnabled = true;
            }

            DefinitionBase defn = GetProperty<DefinitionBase>(expander, DefinitionKey);
            if (defn is RowDefinition)
            {
                (defn as RowDefinition).Height = cachedLen;
            }
            else if (defn is ColumnDefinition)
            {
                (defn as ColumnDefinition).Width = cachedLen;
            }
        }

        #region Property helpers
        static void SetProperty(Object obj, String name, Object value)
        {
            if (!properties.ContainsKey(obj))
                properties.Add(obj, new Dictionary<String, object>());

            properties[obj][name] = value;
        }

        static Object GetProperty(Object obj, String name)
        {
            if (!properties.ContainsKey(obj))
            {
                return null;
            }

            Object value;
            if (properties[obj].TryGetValue(name, out value))
            {
                return value;
            }
            

            return null;
        }

        static T GetProperty<T>(Object obj, String name)
        {
            Object value = GetProperty(obj, name);
            // A missing key yields default(T), which is null for the reference types used here; a
            // stored value of another type makes the cast throw.
            return value != null ? (T)value : default(T);
        }
        #endregion // Property helpers

        #region Event handlers
        static void OnCollapsed(Object exp, RoutedEventArgs args)
        {
            Collapse(exp);
        }

        static void OnExpanded(Object exp, RoutedEventArgs args)
        {
            Expand(exp);
        }

        /// <summary>
        /// Reads the size the drag left on the definition and stores it as the cached length;
        /// collapsing does not touch the cache, so the value lasts until the next drag.
        /// </summary>
        static void OnDragCompleted(Object exp, DragCompletedEventArgs args)
        {
            // Save the new size
            Expander expander = GetProperty<Expander>(exp as GridSplitter, ExpanderKey);
            DefinitionBase defn = GetProperty<DefinitionBase>(expander, DefinitionKey);
            if (defn is RowDefinition)
            {
                RowDefinition rowDefn = defn as RowDefinition;
                SetProperty(expander, LengthKey, rowDefn.Height);
            }
            else if (defn is ColumnDefinition)
            {
                ColumnDefinition colDefn = defn as ColumnDefinition;
                SetProperty(expander, LengthKey, colDefn.Width);
            }
        }

        #endregion // Event handlers
    }
}
