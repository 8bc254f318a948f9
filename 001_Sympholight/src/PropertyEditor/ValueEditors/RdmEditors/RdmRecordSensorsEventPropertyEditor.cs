/*
 * Property grid editor for RdmRecordSensorsParameterVM values that exposes a lazily cached
 * component resource key for its value template. Its template and selector overrides are fixed at
 * null, so any styling comes from resources keyed to this class.
 */
using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;
using Sympholight.PropertyEditor.RdmModel;
using System.Windows;


namespace Sympholight.PropertyEditor.ValueEditors.RdmEditors
{
    using PropertyEditor = ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor;

    public class RdmRecordSensorsEventPropertyEditor : PropertyEditor
    {
        private static ComponentResourceKey _dataTemplateKey;
        
        public RdmRecordSensorsEventPropertyEditor()
		{
			base.PropertyType = typeof(RdmRecordSensorsParameterVM);
		}
        
        /// <summary>
        /// The type argument is this editor class, not the view model, so a matching resource must
        /// be keyed with RdmRecordSensorsEventPropertyEditor and this id.
        /// </summary>
        public override object ValueTemplateKey => _dataTemplateKey ?? (_dataTemplateKey = new ComponentResourceKey(typeof(RdmRecordSensorsEventPropertyEditor), "RdmRecordSensorsParameter"));
        
        public override DataTemplate ValueTemplate
        {
            get { return null; }
            // Because values written by the grid or by styles are dropped here, the key stays the
            // source of the template.
            set { }
        }
        
        public override System.Windows.Controls.DataTemplateSelector ValueTemplateSelector
        {
            get { return null; }
            set { }
        }
    }
}
