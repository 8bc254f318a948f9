/*
 * Non-nullable editor variants for Size, Size2D, Thickness, Thickness2D, TimeSpan and Vector. Each
 * derives from its matching nullable editor and passes the concrete value type to that base
 * constructor.
 */
using System;
using System.Windows;
using ActiproSoftware.Windows.Controls.Editors;
using ActiproSoftware.Windows.Controls.Editors.Primitives;
using Torverex.Scripting.Compatibility;
using Size = System.Windows.Size;
using Thickness = System.Windows.Thickness;

namespace Sympholight.PropertyEditor.ValueEditors.DefaultEditors
{
	public class ExtendedSizePropertyEditor : ExtendedNullableSizePropertyEditor
	{
		/// <summary>
		/// Size resolves through the alias above to System.Windows.Size, not to any type of that
		/// name in the imported namespaces.
		/// </summary>
		public ExtendedSizePropertyEditor() : base(typeof(Size)) { }
	}
	
	public class ExtendedSize2DPropertyEditor : ExtendedNullableSize2DPropertyEditor
	{
		public ExtendedSize2DPropertyEditor() : base(typeof(Size2D)) { }
	}

	public class ExtendedThicknessPropertyEditor : ExtendedNullableThicknessPropertyEditor
	{
		/// <summary>
		/// Thickness likewise resolves through its alias to the WPF type.
		/// </summary>
		public ExtendedThicknessPropertyEditor() : base(typeof(Thickness)) { }
	}
	
	public class ExtendedThickness2DPropertyEditor : ExtendedNullableThickness2DPropertyEditor
	{
		public ExtendedThickness2DPropertyEditor() : base(typeof(Thickness2D)) { }
	}

	public class ExtendedTimeSpanPropertyEditor : ExtendedNullableTimeSpanPropertyEditor
	{
		public ExtendedTimeSpanPropertyEditor() : base(typeof(TimeSpan)) { }
	}

	public class ExtendedVectorPropertyEditor : ExtendedNullableVectorPropertyEditor
	{
		/// <summary>
		/// Written in full so that the WPF Vector type is used.
		/// </summary>
		public ExtendedVectorPropertyEditor() : base(typeof(System.Windows.Vector)) { }
	}
}
