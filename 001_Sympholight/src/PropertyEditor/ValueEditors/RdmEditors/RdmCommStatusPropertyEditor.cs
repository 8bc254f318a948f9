/*
 * Property grid editor that claims properties typed RdmCommStatusParameterVM and supplies their
 * display through a shared component resource key rather than a direct template or selector.
 */
using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;
using System.Windows;
using Sympholight.PropertyEditor.RdmModel;


namespace Sympholight.PropertyEditor.ValueEditors.RdmEditors
{
    using PropertyEditor = ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor;

	public class RdmCommStatusPropertyEditor : PropertyEditor
	{
		/// <summary>
		/// This field is created on first read and then cached, so every editor instance hands out
		/// the same key.
		/// </summary>
		static ComponentResourceKey _dataTemplateKey;

		
		public RdmCommStatusPropertyEditor()
		{
			base.PropertyType = typeof(RdmCommStatusParameterVM);
		}

		public override object ValueTemplateKey { get { return _dataTemplateKey ?? (_dataTemplateKey = new ComponentResourceKey(typeof(RdmCommStatusPropertyEditor), "RdmCommStatusParameter")); } }
		
		public override System.Windows.DataTemplate ValueTemplate
		{
			// The getter returns null and the setter ignores assignments, so only ValueTemplateKey
			// can provide the template.
			get { return null; }
			set { }
		}
		
		public override System.Windows.Controls.DataTemplateSelector ValueTemplateSelector
		{
			get { return null; }
			set { }
		}
		}
}
