using Torverex.Scripting.Compatibility;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
	/// <summary>
	/// Design-time property holding an intensity, with the same type on the design and runtime
	/// sides.
	/// </summary>
	internal sealed class HdrIntensityDesignTimeBlockProperty : DesignTimeBlockProperty<HdrIntensity>
	{
		public HdrIntensityDesignTimeBlockProperty(BlockPropertyDescriptor<HdrIntensity, HdrIntensity> descriptor, IDesignTimeBlock owner, HdrIntensity initialValue)
			: base(descriptor, owner, initialValue)
		{
		}
	}
}
