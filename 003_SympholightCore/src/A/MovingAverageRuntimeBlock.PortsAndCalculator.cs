namespace A {
	using System;
	using SympholightCore.Workflow.Blocks.Misc.Engine;
	using SympholightCore.Workflow.Blocks.Misc.Model;
	using SympholightCore.Workflow.Model;
	using SympholightCore.Workflow.Model.Descriptors;

	/// <summary>
	/// The half of the moving average block that was in no file: reading the input, writing the
	/// average and building the calculator from the block's properties. In InputCount mode the
	/// window is the last SampleCount values, in the time mode the values of the last ConstantValue
	/// seconds; unless ResetOnOutput is set, InitialValue is given out until the window is full.
	/// </summary>
	internal sealed partial class MovingAverageRuntimeBlock {
		private double OY (DoublePortDescriptor port) {
			return GetPort<double, double> (port).CurrentValue;
		}

		private void OY (DoublePortDescriptor port, double value) {
			GetPort<double, double> (port).SetValueFromOwner (this, value);
		}

		private void OY () {
			var mode = (AverageCalculationMode) (GetProperty (AverageCalculatorBlock.CalculationMode)?.GetValue () ?? AverageCalculationMode.InputCount);
			var reset = Convert.ToBoolean (GetProperty (AverageCalculatorBlock.ResetOnOutput)?.GetValue () ?? false);
			double? initialValue = reset ? (double?) null : Convert.ToDouble (GetProperty (AverageCalculatorBlock.InitialValue)?.GetValue () ?? 0.0);
			if (mode == AverageCalculationMode.InputCount) {
				_movingAverageCalculator = new InputCountMovingAverageCalculator (Convert.ToInt64 (GetProperty (AverageCalculatorBlock.SampleCount)?.GetValue () ?? 5L), initialValue);
			} else {
				_movingAverageCalculator = new MovingAverageCalculator ((int) Convert.ToInt64 (GetProperty (AverageCalculatorBlock.ConstantValue)?.GetValue () ?? 15L), initialValue);
			}
		}
	}
}
