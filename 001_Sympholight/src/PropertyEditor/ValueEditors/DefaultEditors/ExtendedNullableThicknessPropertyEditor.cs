using System;

namespace Sympholight.PropertyEditor.ValueEditors.DefaultEditors
{
	/// <summary>
	/// Edits a nullable thickness with the template "ExtendedThicknessValueTemplate" of <see cref="ExtendedPropertyEditors"/>;
	/// the non-nullable editor derives from it with its own value type.
	/// </summary>
	public class ExtendedNullableThicknessPropertyEditor : ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor
	{
		public ExtendedNullableThicknessPropertyEditor() : this(typeof(System.Windows.Thickness?)) { }

		protected ExtendedNullableThicknessPropertyEditor(Type propertyType)
		{
			PropertyType = propertyType;
			ValueTemplateKey = "ExtendedThicknessValueTemplate";
		}
	}
}
