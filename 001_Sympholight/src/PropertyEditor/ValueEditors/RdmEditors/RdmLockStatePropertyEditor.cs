/*
 * Property grid editor for RdmLockStateParameterVM values that names its value template through a
 * lazily created component resource key. The editor disables both the template and the selector
 * properties, so lookup depends on that key.
 */
using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;
using System.Windows;
using Sympholight.PropertyEditor.RdmModel;


namespace Sympholight.PropertyEditor.ValueEditors.RdmEditors
{
    using PropertyEditor = ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor;

	public class RdmLockStatePropertyEditor : PropertyEditor
	{
		private static ComponentResourceKey _dataTemplateKey;
		
		
		public RdmLockStatePropertyEditor()
		{
			base.PropertyType = typeof(RdmLockStateParameterVM);
		}
		
		/// <summary>
		/// ComponentResourceKey compares its type and id, so a resource must use
		/// RdmLockStatePropertyEditor with this exact id string to match.
		/// </summary>
		public override object ValueTemplateKey { get { return _dataTemplateKey ?? (_dataTemplateKey= new ComponentResourceKey(typeof(RdmLockStatePropertyEditor), "RdmLockStateParameter")); } }
		
		public override System.Windows.DataTemplate ValueTemplate
		{
			get { return null; }
			// Assignments are ignored, so this property keeps returning null.
			set { }
		}
		
		public override System.Windows.Controls.DataTemplateSelector ValueTemplateSelector
		{
			get { return null; }
			set { }
		}
	}
}
