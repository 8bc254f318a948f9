using System;

namespace Sympholight.PropertyEditor.ValueEditors.DefaultEditors
{
	/// <summary>
	/// Edits a nullable enum value of type <typeparamref name="T"/> (null when the selected objects
	/// disagree) with the grid's own enum editor.
	/// </summary>
	public class ExtendedEnumTypePropertyEditor<T> : ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor where T : struct
	{
		public ExtendedEnumTypePropertyEditor()
		{
			PropertyType = typeof(T?);
		}
	}
}
