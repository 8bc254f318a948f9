/*
 * Sealed runtime block property holding an HdrIntensity; it passes owner, descriptor and initial
 * value unchanged to the generic base class.
 */
using Torverex.Scripting.Compatibility;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
	sealed class HdrIntensityBlockProperty : RuntimeBlockProperty<HdrIntensity>
	{
		public HdrIntensityBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor<HdrIntensity, HdrIntensity> propertyDescriptor, HdrIntensity initialValue)
			: base(owner, propertyDescriptor, initialValue)
		{
		}
	}
}
