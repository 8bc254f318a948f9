using System;

namespace Sympholight.PropertyEditor.ValueEditors.DefaultEditors
{
	/// <summary>
	/// Edits a nullable 2D size with the template "ExtendedSize2DValueTemplate" of <see cref="ExtendedPropertyEditors"/>;
	/// the non-nullable editor derives from it with its own value type.
	/// </summary>
	public class ExtendedNullableSize2DPropertyEditor : ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor
	{
		public ExtendedNullableSize2DPropertyEditor() : this(typeof(Torverex.Scripting.Compatibility.Size2D?)) { }

		protected ExtendedNullableSize2DPropertyEditor(Type propertyType)
		{
			PropertyType = propertyType;
			ValueTemplateKey = "ExtendedSize2DValueTemplate";
		}
	}
}
