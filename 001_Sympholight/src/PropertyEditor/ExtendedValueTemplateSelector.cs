/*
 * Chooses the value template for each property grid row. It finds the row's data accessor from the
 * container, picks an editor by comparing the grid's own registered editors with the extended and
 * library built-in ones, then looks for a template on the accessor, then on the editor, then falls
 * back to a shared dynamic template. Any value styles the chosen editor carries are written into
 * the container's resources.
 */
using System;
using System.Windows;
using ActiproSoftware.Windows.Controls.PropertyGrid;
using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using ActiproSoftware.Windows.Media;
using Sympholight.PropertyEditor.ValueEditors.DefaultEditors;

namespace Sympholight.PropertyEditor
{
    using PropertyEditor = ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor;

    public class ExtendedValueTemplateSelector : ValueTemplateSelector
    {
        private readonly PropertyGrid _propertyGrid;

        public ExtendedValueTemplateSelector(PropertyGrid propertyGrid) : base(propertyGrid)
            => _propertyGrid = propertyGrid;

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Walks up from the container to the nearest data accessor; when there is none, no
            // template is chosen.
            if (!(VisualTreeHelperExtended.GetCurrentOrAncestor(container, typeof(IPropertyDataAccessor)) is
                IPropertyDataAccessor propertyDataAccessor)) return null;
            PropertyEditor propertyEditor = null;

            if (_propertyGrid != null)
            {
                // A null target is matched as object so the lookup by target type still has a type
                // to use.
                var targetType = propertyDataAccessor.Target != null
                    ? propertyDataAccessor.Target.GetType()
                    : typeof(object);
                var valueName = propertyDataAccessor.ValueName;
                var valueType = propertyDataAccessor.ValueType;
                var v1 = _propertyGrid.PropertyEditors.GetValueEditor(targetType, valueName, valueType);
                // Extended editors, looked up by value type alone, take precedence over the
                // library's built-in table, which is consulted only when no extended editor
                // exists.
                var v2 = ExtendedBuiltinEditors.GetEditorByType(valueType) ??
                         BuiltinEditors.PropertyEditors.GetValueEditor(targetType, valueName, valueType);


                if (v1 != null && v2 != null)
                {
                    var v1Order = v1.GetMatchOrder(targetType, valueName, valueType);
                    var v2Order = v2.GetMatchOrder(targetType, valueName, valueType);
                    // Lower match order wins and a tie goes to the grid's editor: orders 2 and 1
                    // pick v2, orders 1 and 1 pick v1.
                    propertyEditor = v1Order <= v2Order ? v1 : v2;
                }
                else
                {
                    // With one candidate it is used; with neither, propertyEditor stays null and
                    // only the accessor or default template can apply.
                    propertyEditor = v1 ?? v2;
                }
            }

            var template = SelectTemplate(propertyDataAccessor, propertyEditor, item, container);
            if (propertyEditor?.ValueStyles != null && container is FrameworkElement element)
            {
                // Any entry the container's resources already hold under these keys is
                // replaced.
                foreach (var value in propertyEditor.ValueStyles)
                    element.Resources[value.Key] = value.Style;
            }

            return template;
        }

        public override DataTemplate SelectTemplate(IPropertyDataAccessor propertyDataAccessor,
            PropertyEditor propertyEditor, object item, DependencyObject container)
        {
            // A template on the accessor beats any editor template; the default dynamic template
            // is used only when both are missing.
            var template = GetTemplate(propertyDataAccessor, item, container);
            if (propertyEditor != null && template == null) template = GetTemplate(propertyEditor, item, container);
            return template ?? GetDefaultDynamicPropertyTemplate();
        }

        private DataTemplate GetDefaultDynamicPropertyTemplate() =>
            ExtendedPropertyEditors.Instance[ExtendedBuiltinEditors.DynamicValueTemplateKey] as DataTemplate;
    }
}
