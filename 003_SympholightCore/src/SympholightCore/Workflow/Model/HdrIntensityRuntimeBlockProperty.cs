using Torverex.Scripting.Compatibility;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
	/// <summary>
	/// A runtime property holding an intensity value, with no added behaviour.
	/// </summary>
	sealed class HdrIntensityRuntimeBlockProperty : RuntimeBlockProperty<HdrIntensity>
	{
		public HdrIntensityRuntimeBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor<HdrIntensity, HdrIntensity> propertyDescriptor, HdrIntensity initialValue)
			: base(owner, propertyDescriptor, initialValue)
		{
		}
	}
}
