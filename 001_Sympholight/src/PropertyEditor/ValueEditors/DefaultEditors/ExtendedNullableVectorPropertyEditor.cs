using System;

namespace Sympholight.PropertyEditor.ValueEditors.DefaultEditors
{
	/// <summary>
	/// Edits a nullable vector with the template "ExtendedVectorValueTemplate" of <see cref="ExtendedPropertyEditors"/>;
	/// the non-nullable editor derives from it with its own value type.
	/// </summary>
	public class ExtendedNullableVectorPropertyEditor : ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor
	{
		public ExtendedNullableVectorPropertyEditor() : this(typeof(System.Windows.Vector?)) { }

		protected ExtendedNullableVectorPropertyEditor(Type propertyType)
		{
			PropertyType = propertyType;
			ValueTemplateKey = "ExtendedVectorValueTemplate";
		}
	}
}
