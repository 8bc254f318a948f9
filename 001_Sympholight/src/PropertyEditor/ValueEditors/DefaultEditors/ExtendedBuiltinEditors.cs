using System;
using System.Linq;

namespace Sympholight.PropertyEditor.ValueEditors.DefaultEditors
{
	using PropertyEditor = ActiproSoftware.Windows.Controls.PropertyGrid.Editors.PropertyEditor;

	/// <summary>
	/// The project's own value editors of <see cref="ExtendedPropertyEditors"/>, looked up by value
	/// type before the library's built-in ones.
	/// </summary>
	public static class ExtendedBuiltinEditors
	{
		/// <summary>
		/// Key of the template an entry without an editor of its own is shown with.
		/// </summary>
		public static readonly object DynamicValueTemplateKey = "DynamicValueTemplate";

		private static readonly PropertyEditor[] Editors =
		{
			new ExtendedSizePropertyEditor(),
			new ExtendedNullableSizePropertyEditor(),
			new ExtendedSize2DPropertyEditor(),
			new ExtendedNullableSize2DPropertyEditor(),
			new ExtendedThicknessPropertyEditor(),
			new ExtendedNullableThicknessPropertyEditor(),
			new ExtendedThickness2DPropertyEditor(),
			new ExtendedNullableThickness2DPropertyEditor(),
			new ExtendedTimeSpanPropertyEditor(),
			new ExtendedNullableTimeSpanPropertyEditor(),
			new ExtendedVectorPropertyEditor(),
			new ExtendedNullableVectorPropertyEditor(),
		};

		/// <summary>
		/// The editor made for exactly <paramref name="valueType"/>, or null.
		/// </summary>
		public static PropertyEditor GetEditorByType(Type valueType)
		{
			return valueType == null ? null : Editors.FirstOrDefault(editor => editor.PropertyType == valueType);
		}
	}
}
