/*
 * Keeps the properties shown on a design-time average calculator block in step with its settings.
 * The constructor snapshots the first three properties as a fixed base. Whenever the calculation
 * mode or the reset flag changes, the visible list is rebuilt from that base plus the properties
 * the current settings need. Existing property instances are reused, so their values survive when
 * the list is rebuilt.
 */
using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	/// <inheritdoc />
	/// <summary>
	/// AverageCalculator function block
	/// </summary>
	internal sealed class AverageCalculatorDesignTimeBlock: TriggerPortDesignTimeBlock
	{
		/// <summary>
		/// Holds the fixed leading properties that every rebuilt list starts with. It is set once
		/// per constructor.
		/// </summary>
		private readonly List<IDesignTimeBlockProperty> _baseProperties;

		/// <inheritdoc />
		public AverageCalculatorDesignTimeBlock(IDesignTimeWorkflowModel workflowModel, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
			: base(workflowModel, AverageCalculatorBlock.Type, x, y, tabView, blockId, scheduleMode, scheduleInstance, null)
		{
			// Copies Properties first, then keeps only its first three entries. GetRange throws if
			// fewer than three properties exist at this point.
			_baseProperties = new List<IDesignTimeBlockProperty>(Properties);
			_baseProperties = new List<IDesignTimeBlockProperty>(_baseProperties.GetRange(0, 3));
		}

		/// <inheritdoc />
		public AverageCalculatorDesignTimeBlock(IDesignTimeWorkflowModel workflowModel, string blockName, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
			: base(workflowModel, AverageCalculatorBlock.Type, blockName, x, y, tabView, blockId, scheduleMode, scheduleInstance, null)
		{
			_baseProperties = new List<IDesignTimeBlockProperty>(Properties);
			_baseProperties = new List<IDesignTimeBlockProperty>(_baseProperties.GetRange(0, 3));
		}

		protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
		{
			// Only these two settings affect which properties are shown, so other changes skip the
			// rebuild. The rebuild runs before the base handler sees the change.
			if (property.Descriptor == AverageCalculatorBlock.ResetOnOutput || property.Descriptor == AverageCalculatorBlock.CalculationMode)
			{
				UpdateProperties();
			}

			base.OnPropertyChanged(property);
		}

		/// <summary>
		/// Rebuilds the list as the base three, then one property for the mode, then optionally
		/// InitialValue. For example, InputCount with ResetOnOutput false gives the base three plus
		/// SampleCount plus InitialValue, five in total. Any other mode adds no mode property.
		/// </summary>
		private void UpdateProperties()
		{
			var propertyValue = GetPropertyValue(AverageCalculatorBlock.CalculationMode);
			var list = new List<IDesignTimeBlockProperty>(_baseProperties);

			IDesignTimeBlockProperty appProp;

			if (propertyValue == AverageCalculationMode.DoubleConstant)
			{
				appProp = GetProperty(AverageCalculatorBlock.ConstantValue);
				// Reuses the current instance when the block already has one, so a value entered
				// earlier is kept; otherwise a new instance with the descriptor default is
				// created.
				list.Add(appProp ?? AverageCalculatorBlock.ConstantValue.CreateDesignTimeInstance(this));
			}
			else if (propertyValue == AverageCalculationMode.InputCount)
			{
				appProp = GetProperty(AverageCalculatorBlock.SampleCount);
				list.Add(appProp ?? AverageCalculatorBlock.SampleCount.CreateDesignTimeInstance(this));
			}

			var resetOnOutput = GetProperty(AverageCalculatorBlock.ResetOnOutput);

			// InitialValue is shown only when the reset flag exists and is false. A missing flag
			// also hides it.
			if (resetOnOutput != null && !resetOnOutput.Value)
			{
				appProp = GetProperty(AverageCalculatorBlock.InitialValue);
				list.Add(appProp ?? AverageCalculatorBlock.InitialValue.CreateDesignTimeInstance(this));
			}

			// Replaces the whole property list at once, so properties not added above, such as the
			// other mode's value, are dropped from the block.
			SetProperties(list);
		}
	}
}
