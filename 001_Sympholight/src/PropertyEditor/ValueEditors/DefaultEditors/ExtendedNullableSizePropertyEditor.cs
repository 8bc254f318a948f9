using System;

namespace Sympholight.PropertyEditor.ValueEditors.DefaultEditors
{
	/// <summary>
	/// Edits a nullable size with the template "ExtendedSizeValueTemplate" of <see cref="ExtendedPropertyEditors"/>;
	/// the non-nullable editor derives from it with its own value type.
	/// </summary>
	public class ExtendedNullableSizePropertyEditor : ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor
	{
		public ExtendedNullableSizePropertyEditor() : this(typeof(System.Windows.Size?)) { }

		protected ExtendedNullableSizePropertyEditor(Type propertyType)
		{
			PropertyType = propertyType;
			ValueTemplateKey = "ExtendedSizeValueTemplate";
		}
	}
}
