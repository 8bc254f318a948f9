/*
 * Edits a double property, rounding every written value to 11 decimals and then clamping it to the
 * range attribute when one exists.
 */
using System;

using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;
using Sympholight.Commands;

namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
	public class DoublePropertyDataAccessor : ContentObjectPropertyDataAccesssor
	{
		public DoublePropertyDataAccessor(DesignTimeProperty targetProperty, bool showAutomationInfo, RuntimeContent runtime, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus, string category)
			: base(targetProperty, showAutomationInfo, runtime, undoRedoManager, focus, category)
		{ }

		/// <summary>
		/// Runtime properties allow keyframing only on sequence objects; other properties always
		/// allow it.
		/// </summary>
		public override bool IsKeyframingEnabled
		{
			get
			{
				return this.Property.Description.IsRuntimeProperty ? this.Property.OwnerObject.Type.ContentClass.IsKindOf(Sequence.Class) : true;
			}
		}

		protected override object ValueInternal
		{
			get
			{
				return base.ValueInternal;
			}
			set
			{

				var range = Property.Description.GetAttribute(ContentObjectPropertyValueRangeAttribute.AttributeID)
					as ContentObjectPropertyValueRangeAttribute;

				if (range != null)
				{
					// Rounding removes binary noise, so 0.1 + 0.2 = 0.30000000000000004 is stored
					// as 0.3; the written value must be a boxed double for the cast.
					var val = Math.Round((double)value, 11);

					if (range.Min.CompareTo(val) > 0)
						base.ValueInternal = range.Min;
					else if (range.Max.CompareTo(val) < 0)
						base.ValueInternal = range.Max;
					else
						base.ValueInternal = val;
				}
				else
					base.ValueInternal = Math.Round((double)value, 11);
			}
		}
	}
}
