using System;

using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using Sympholight.Commands;

namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
	/// <summary>
	/// An intensity property, given the HdrIntensity value type so the grid uses the intensity editor.
	/// </summary>
	public class HDRIntensityPropertyDataAccessor : ContentObjectPropertyDataAccesssor
	{
		public HDRIntensityPropertyDataAccessor(DesignTimeProperty targetProperty, bool showAutomationInfo, RuntimeContent runtime, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus, string category)
			: base(targetProperty, showAutomationInfo, runtime, undoRedoManager, focus, category)
		{ }

		public override Type ValueType
		{
			get { return typeof(HdrIntensity); }
		}
	}
}
