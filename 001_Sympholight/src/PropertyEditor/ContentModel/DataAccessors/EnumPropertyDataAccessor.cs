using System;
using System.Collections;
using System.ComponentModel;

using Torverex.Content.Model;
using Sympholight.Commands;

namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
	/// <summary>
	/// An enumeration property: the choice is limited to the members of its enumeration.
	/// </summary>
	public class EnumPropertyDataAccessor : ContentObjectPropertyDataAccesssor
	{
		private readonly Type enumType;

		public EnumPropertyDataAccessor(DesignTimeProperty targetProperty, bool showAutomationInfo, RuntimeContent runtime, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus, string category)
			: base(targetProperty, showAutomationInfo, runtime, undoRedoManager, focus, category,
				new EnumConverter(((IEnumPropertyTypeBase)targetProperty.Description.Type).RuntimeValueType))
		{
			// The cast throws unless the property's type is an enumeration property type.
			this.enumType = ((IEnumPropertyTypeBase)targetProperty.Description.Type).RuntimeValueType;
		}

		public override Type ValueType
		{
			get { return this.enumType; }
		}

		public override IEnumerable StandardValues
		{
			get { return Enum.GetValues(this.enumType); }
		}

		public override bool IsLimitedToStandardValues
		{
			get { return true; }
		}
	}
}
