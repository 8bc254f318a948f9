// Compile-only stand-in for Actipro's property grid (ActiproSoftware.Windows.Controls.PropertyGrid.Editors):
// property editors, which pick the value template of entries by property name or type.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.PropertyGrid.Editors
{
    /// <summary>Supplies the value template of the entries it matches.</summary>
    public class PropertyEditor : DependencyObject
    {
        public string PropertyName { get; set; }

        public Type PropertyType { get; set; }

        public Type ObjectType { get; set; }

        public virtual DataTemplate ValueTemplate { get; set; }

        public virtual object ValueTemplateKey { get; set; }

        public virtual DataTemplateSelector ValueTemplateSelector { get; set; }

        public Collection<ValueStyle> ValueStyles { get; } = new Collection<ValueStyle>();

        /// <summary>
        /// How well the editor matches an entry: 0 for its property name and type, 1 for its name,
        /// 2 for its type, 3 for the target type only; -1 when it does not match.
        /// </summary>
        public int GetMatchOrder(Type targetType, string valueName, Type valueType)
        {
            if (ObjectType != null && (targetType == null || !ObjectType.IsAssignableFrom(targetType)))
            {
                return -1;
            }
            bool nameMatches = PropertyName != null && PropertyName == valueName;
            bool typeMatches = PropertyType != null && valueType != null && PropertyType.IsAssignableFrom(valueType);
            if (PropertyName != null && !nameMatches || PropertyType != null && !typeMatches)
            {
                return -1;
            }
            return nameMatches && typeMatches ? 0 : nameMatches ? 1 : typeMatches ? 2 : 3;
        }
    }

    /// <summary>The property editors of a grid.</summary>
    public class PropertyEditorCollection : Collection<PropertyEditor>
    {
        /// <summary>The best matching editor for an entry, or null.</summary>
        public PropertyEditor GetValueEditor(Type targetType, string valueName, Type valueType)
        {
            return this.Select(e => new { Editor = e, Order = e.GetMatchOrder(targetType, valueName, valueType) })
                .Where(x => x.Order >= 0)
                .OrderBy(x => x.Order)
                .Select(x => x.Editor)
                .FirstOrDefault();
        }
    }
}
