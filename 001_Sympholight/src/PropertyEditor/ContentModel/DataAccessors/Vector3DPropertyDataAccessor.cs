using System;

using Torverex.Content.Model;
using Sympholight.Commands;
using MediaVector3D = System.Windows.Media.Media3D.Vector3D;

namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
	/// <summary>
	/// Shows a stored Vector3D as a WPF 3D vector, edited as its text "x,y,z".
	/// </summary>
	public class Vector3DPropertyDataAccessor : ContentObjectPropertyDataAccesssor
	{
		public Vector3DPropertyDataAccessor(DesignTimeProperty targetProperty, bool showAutomationInfo, RuntimeContent runtime, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus, string category)
			: base(targetProperty, showAutomationInfo, runtime, undoRedoManager, focus, category, new System.Windows.Media.Media3D.Vector3DConverter())
		{ }

		public override Type ValueType
		{
			get { return typeof(MediaVector3D); }
		}

		public override object Value
		{
			get
			{
				var vector = (Torverex.Scripting.Compatibility.Vector3D)base.Value;
				return new MediaVector3D(vector.X, vector.Y, vector.Z);
			}
			set
			{
				var vector = (MediaVector3D)value;
				base.Value = new Torverex.Scripting.Compatibility.Vector3D(vector.X, vector.Y, vector.Z);
			}
		}
	}
}
