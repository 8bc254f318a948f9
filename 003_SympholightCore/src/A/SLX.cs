/*
 * Design-time block property holding a nullable double, built from a descriptor typed double? on
 * both sides.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	internal sealed class SLX : DesignTimeBlockProperty<double?>
	{
		public SLX(BlockPropertyDescriptor<double?, double?> descriptor, IDesignTimeBlock owner, double? initialValue)
			: base(descriptor, owner, initialValue)
		{
		}
	}
}
