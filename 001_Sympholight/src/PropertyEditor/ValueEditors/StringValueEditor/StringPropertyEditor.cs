/*
 * A property-grid editor for string properties whose value UI is given only by a resource key: the
 * template and selector getters always return null and their setters discard assignments, leaving
 * ValueTemplateKey as the one source of a template.
 */
using Sympholight.PropertyEditor.ValueEditors.StringValueEditor;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.PropertyGrid;
using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;


namespace Sympholight.PropertyEditor.ValueEditors.StringValueEditor {
    public class StringPropertyEditor : ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor {
        private static ComponentResourceKey _dataTemplateKey;

        public StringPropertyEditor() {
            PropertyType = typeof(string);
        }

        public override DataTemplate ValueTemplate {
            get {
                return null;
            }
            set {
            }
        }

        public override object ValueTemplateKey {
            get {
                // Built on first access and cached in a static field, so every instance returns
                // the same key object.
                return _dataTemplateKey ?? (_dataTemplateKey = new ComponentResourceKey(typeof(StringPropertyEditor), "StringPropertyEditorControl"));
            }
        }

        public override DataTemplateSelector ValueTemplateSelector {
            get {
                return null;
            }
            set {
            }
        }
    }
}
