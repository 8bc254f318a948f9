using System;

namespace Sympholight.PropertyEditor.ValueEditors.DefaultEditors
{
	/// <summary>
	/// Edits a nullable 2D thickness with the template "ExtendedThickness2DValueTemplate" of <see cref="ExtendedPropertyEditors"/>;
	/// the non-nullable editor derives from it with its own value type.
	/// </summary>
	public class ExtendedNullableThickness2DPropertyEditor : ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor
	{
		public ExtendedNullableThickness2DPropertyEditor() : this(typeof(Torverex.Scripting.Compatibility.Thickness2D?)) { }

		protected ExtendedNullableThickness2DPropertyEditor(Type propertyType)
		{
			PropertyType = propertyType;
			ValueTemplateKey = "ExtendedThickness2DValueTemplate";
		}
	}
}
