/*
 * Mutable holder of a value, step and count, with bounds that default to double's full range.
 */
namespace SympholightCore.Workflow.Model
{
	internal sealed class ValueRange
	{
		public double Value;
		public double Step;
		public uint Count;
		public double Minimum = double.MinValue;
		public double Maximum = double.MaxValue;
	}
}
