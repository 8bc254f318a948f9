using System;

namespace Sympholight.PropertyEditor.ValueEditors.DefaultEditors
{
	/// <summary>
	/// Edits a nullable time span with the template "ExtendedTimeSpanValueTemplate" of <see cref="ExtendedPropertyEditors"/>;
	/// the non-nullable editor derives from it with its own value type.
	/// </summary>
	public class ExtendedNullableTimeSpanPropertyEditor : ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor
	{
		public ExtendedNullableTimeSpanPropertyEditor() : this(typeof(System.TimeSpan?)) { }

		protected ExtendedNullableTimeSpanPropertyEditor(Type propertyType)
		{
			PropertyType = propertyType;
			ValueTemplateKey = "ExtendedTimeSpanValueTemplate";
		}
	}
}
