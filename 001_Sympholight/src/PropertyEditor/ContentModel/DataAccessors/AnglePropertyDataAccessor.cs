/*
 * Shows an angle in degrees while the stored value is a fraction of a full turn: the getter
 * multiplies by 360 and rounds to 11 decimals, and the setter wraps, divides by 360 and clamps the
 * result to any range attribute.
 */
using System;

using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;
using Sympholight.Commands;

namespace Sympholight.PropertyEditor.ContentModel.DataAccessors
{
	public class AnglePropertyDataAccessor : ContentObjectPropertyDataAccesssor
	{
		static double angleResign = 180.0;
		/// <summary>
		/// Works out to 360 (2·π·180/π), the factor between turns and degrees.
		/// </summary>
		static double rad360ToDeg = 2 * Math.PI * (angleResign / Math.PI);

		public AnglePropertyDataAccessor(DesignTimeProperty targetProperty, bool showAutomationInfo, RuntimeContent runtime, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus, string category)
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
				if (base.ValueInternal == null)
				{
					return null;
				}

				double degree = (double)UnroundedValueInternal * rad360ToDeg;

				return Math.Round(degree, 11);
			}
			set
			{
				// For example 450 wraps to 90 and stores 0.25; -90 keeps its sign under % and
				// stores -0.25.
				double angle = (((double)value) % rad360ToDeg) / rad360ToDeg;

				var range = Property.Description.GetAttribute(ContentObjectPropertyValueRangeAttribute.AttributeID)
					as ContentObjectPropertyValueRangeAttribute;

				if (range != null)
				{
					// Range bounds apply to the stored fraction, not to degrees.
					if (range.Min.CompareTo(angle) > 0)
						base.ValueInternal = range.Min;
					else if (range.Max.CompareTo(angle) < 0)
						base.ValueInternal = range.Max;
					else
						base.ValueInternal = angle;
				}
				else
					base.ValueInternal = angle;
			}
		}
	}
}
