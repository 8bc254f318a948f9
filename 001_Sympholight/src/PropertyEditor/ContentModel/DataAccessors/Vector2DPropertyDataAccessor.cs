using System;
using System.Windows;

using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using Sympholight.Commands;

namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
	/// <summary>
	/// Shows a stored Vector2D as a WPF Vector, so the grid's vector editor edits it.
	/// </summary>
	public class Vector2DPropertyDataAccessor : ContentObjectPropertyDataAccesssor
	{
		public Vector2DPropertyDataAccessor(DesignTimeProperty targetProperty, bool showAutomationInfo, RuntimeContent runtime, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus, string category)
			: base(targetProperty, showAutomationInfo, runtime, undoRedoManager, focus, category, new VectorConverter())
		{ }

		public override Type ValueType
		{
			get { return typeof(Vector); }
		}

		public override object Value
		{
			get
			{
				var vector = (Vector2D)base.Value;
				return new Vector(vector.X, vector.Y);
			}
			set
			{
				var vector = (Vector)value;
				base.Value = new Vector2D(vector.X, vector.Y);
			}
		}
	}
}
