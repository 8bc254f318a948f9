/*
 * Property grid editor for RdmPresetPlaybackParameterVM values that routes template lookup through
 * one cached component resource key. It ignores any direct template or template selector.
 */
using ActiproSoftware.Windows.Controls.PropertyGrid.Editors;
using System.Windows;
using Sympholight.PropertyEditor.RdmModel;


namespace Sympholight.PropertyEditor.ValueEditors.RdmEditors
{
    using PropertyEditor = ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor;

	public class RdmPresetPlaybackPropertyEditor : PropertyEditor
	{
		private static ComponentResourceKey _dataTemplateKey;
		
		public RdmPresetPlaybackPropertyEditor()
		{
			// The grid uses this type to decide which properties this editor serves.
			PropertyType = typeof(RdmPresetPlaybackParameterVM);
		}

		/// <summary>
		/// The key is built once per process and reused, which keeps lookups consistent across
		/// editors.
		/// </summary>
		public override object ValueTemplateKey => _dataTemplateKey ?? (_dataTemplateKey = new ComponentResourceKey(typeof(RdmPresetPlaybackPropertyEditor), "RdmPresetPlaybackParameter"));
		
		public override DataTemplate ValueTemplate
		{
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
