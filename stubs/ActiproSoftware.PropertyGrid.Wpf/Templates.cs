// Compile-only stand-in for Actipro's property grid: choosing the value template of an entry
// (by the entry's own template, then its property editor's), the built-in editors, the grid's item
// containers and further accessor bases.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;

namespace ActiproSoftware.Windows.Controls.PropertyGrid
{
    /// <summary>Selects the value template of a grid entry.</summary>
    public class ValueTemplateSelector : DataTemplateSelector
    {
        public ValueTemplateSelector(PropertyGrid propertyGrid)
        {
            PropertyGrid = propertyGrid;
        }

        public PropertyGrid PropertyGrid { get; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!(item is IPropertyDataAccessor accessor))
            {
                return null;
            }
            Type targetType = accessor.Target?.GetType() ?? typeof(object);
            PropertyEditor editor = PropertyGrid?.PropertyEditors.GetValueEditor(targetType, accessor.ValueName, accessor.ValueType);
            return SelectTemplate(accessor, editor, item, container);
        }

        public virtual DataTemplate SelectTemplate(IPropertyDataAccessor propertyDataAccessor, PropertyEditor propertyEditor, object item, DependencyObject container)
        {
            return GetTemplate(propertyDataAccessor, item, container) ?? GetTemplate(propertyEditor, item, container);
        }

        /// <summary>The entry's own template: its ValueTemplate, its selector's choice, or the resource named by its key.</summary>
        protected DataTemplate GetTemplate(IPropertyDataAccessor propertyDataAccessor, object item, DependencyObject container)
        {
            if (propertyDataAccessor == null)
            {
                return null;
            }
            return propertyDataAccessor.ValueTemplate
                ?? propertyDataAccessor.ValueTemplateSelector?.SelectTemplate(item, container)
                ?? FindTemplate(propertyDataAccessor.ValueTemplateKey, container);
        }

        /// <summary>The editor's template: its ValueTemplate, its selector's choice, or the resource named by its key.</summary>
        protected DataTemplate GetTemplate(PropertyEditor propertyEditor, object item, DependencyObject container)
        {
            if (propertyEditor == null)
            {
                return null;
            }
            return propertyEditor.ValueTemplate
                ?? propertyEditor.ValueTemplateSelector?.SelectTemplate(item, container)
                ?? FindTemplate(propertyEditor.ValueTemplateKey, container);
        }

        private static DataTemplate FindTemplate(object key, DependencyObject container)
        {
            return key != null && container is FrameworkElement element ? element.TryFindResource(key) as DataTemplate : null;
        }
    }

    /// <summary>The grid's built-in property editors.</summary>
    public static class BuiltinEditors
    {
        public static PropertyEditorCollection PropertyEditors { get; } = new PropertyEditorCollection();
    }
}

namespace ActiproSoftware.Windows.Controls.PropertyGrid.Primitives
{
    /// <summary>The container of one entry in the grid.</summary>
    public class PropertyGridDataAccessorItem : ContentControl
    {
    }

    /// <summary>A property entry whose values come from overridable members; the base of hand-made entries.</summary>
    public abstract class CachedPropertyDataAccessorBase : PropertyDataAccessorBase
    {
    }

    /// <summary>A property entry read through a property descriptor, shown in the given category.</summary>
    public class CategorizedPropertyDescriptorDataAccessor : PropertyDescriptorDataAccessor
    {
        private readonly string _category;

        public CategorizedPropertyDescriptorDataAccessor(object target, string propertyName, string category)
            : base(target, propertyName)
        {
            _category = category;
        }

        public override string Category => _category;
    }
}

namespace ActiproSoftware.Windows.Controls.PropertyGrid.Editors
{
    /// <summary>A style an editor adds to the resources of the entry's container.</summary>
    public class ValueStyle
    {
        public object Key { get; set; }

        public Style Style { get; set; }
    }
}
