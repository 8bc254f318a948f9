namespace Sympholight.PropertyEditor.ValueEditors.ProPhotoColorEditor
{
    using System.Windows;
    using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;
    /// <summary>
    /// Defines a value editor for the color type selection.
    /// </summary>
    public class ProColorPropertyEditor : PropertyEditor
    {
        //Define key for lookup data template from resource;
        private static ComponentResourceKey _dataTemplateKey;

        public ProColorPropertyEditor()
        {
            // Ties this editor to properties of type Color.
            this.PropertyType = typeof(System.Windows.Media.Color);
        }

        /// <summary>
        /// Data template to be bound
        /// </summary>
        public override DataTemplate ValueTemplate
        {
            get
            {
                // Returns null and ignores assignments, so the only template this class supplies
                // is the one found through ValueTemplateKey.
                return null;
            }

            set
            {
            }
        }

        /// <summary>
        /// Gets the resource key for the data template associated with this editor.
        /// </summary>
        public override object ValueTemplateKey
        {
            get
            {
                // Created once on first read and shared by all instances; resources must define
                // the template under this type and name.
                return _dataTemplateKey ?? (_dataTemplateKey = new ComponentResourceKey(typeof(ProColorPropertyEditor), "ProColorPropertyEditorDataTemplate"));
            }            
        }

        public override System.Windows.Controls.DataTemplateSelector ValueTemplateSelector
        {
            get
            {
                return null;
            }

            set
            {
            }        
        }
    }
}
