using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;

namespace Sympholight.PropertyEditor.ValueEditors.DaliMemoryBanksEditor
{
    /// <summary>
    /// PropertyEditor that serves <see cref="DaliMemoryBanks"/> values of DALi devices.
    /// </summary>
    public class DaliMemoryBanksPropertyEditor : ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor
    {
        /// <summary>
        /// Created once on first read of ValueTemplateKey and shared by all editor instances, so
        /// every grid resolves the same resource entry.
        /// </summary>
        private static ComponentResourceKey _dataTemplateKey;

        public DaliMemoryBanksPropertyEditor()
        {
            // Ties this editor to DaliMemoryBanks properties only.
            PropertyType = typeof(DaliMemoryBanks);
        }

        /// <summary>Since there is no support for simple values, this property returns null in all cases.</summary>
        public override DataTemplate ValueTemplate
        {
            get { return null; }
            // Assignments are ignored, so the template is only ever found through
            // ValueTemplateKey.
            set { }
        }

        /// <summary>Returns a <see cref="ComponentResourceKey"/> for the DataTemplate that provides the value template.</summary>
        public override object ValueTemplateKey
        {
            get
            {
                // The key string must match the x:Key of the DataTemplate in the resource
                // dictionary, or no value template is found.
                return _dataTemplateKey ??
                    (_dataTemplateKey = new ComponentResourceKey(typeof(DaliMemoryBanksPropertyEditor), "DaliMemoryBanksPropertyEditorValueTemplateKey"));
            }
        }

        /// <summary>Returns a value template selector for choosing DataTemplate instance from in a XAML resource dictionary. This is not supported.</summary>
        public override DataTemplateSelector ValueTemplateSelector
        {
            get { return null; }
            // Assignments are ignored; a selector is never used for this editor.
            set { }
        }
    }
}
