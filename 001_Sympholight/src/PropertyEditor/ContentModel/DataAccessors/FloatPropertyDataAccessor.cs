/*
 * Edits a float property; with a range attribute the value is rounded to six decimals and clamped,
 * and without one it is stored as given.
 */
using System;

using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;
using Sympholight.Commands;

namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
	public class FloatPropertyDataAccessor : ContentObjectPropertyDataAccesssor
	{
		public FloatPropertyDataAccessor(DesignTimeProperty targetProperty, bool showAutomationInfo, RuntimeContent runtime, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus, string category)
			: base(targetProperty, showAutomationInfo, runtime, undoRedoManager, focus, category)
		{ }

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

				// Unlike the double accessor, no rounding happens when the property has no range.
				if (range != null)
				{
					// The value must be a boxed float for this unboxing cast.
					var val = (float)value;
					// Rounding goes through decimal, so 1.2345679f becomes 1.234568 before the
					// bounds are compared.
					val = (float)Math.Round((Decimal)val, 6);

					if (range.Min.CompareTo(val) > 0)
						base.ValueInternal = range.Min;
					else if (range.Max.CompareTo(val) < 0)
						base.ValueInternal = range.Max;
					else
						base.ValueInternal = val;
				}
				else
					base.ValueInternal = value;
			}
		}
	}
}
