/*
 * Declares a public, non-sealed RuntimeBlockProperty for TimeValuePair arrays. It only forwards
 * owner, typed descriptor and initial value to the base constructor.
 */
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Engine
{
	public class TimeValuePairArrayRuntimeBlockProperty : RuntimeBlockProperty<TimeValuePair[]>
	{
		public TimeValuePairArrayRuntimeBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor<TimeValuePair[], TimeValuePair[]> propertyDescriptor, TimeValuePair[] initialValue)
			: base(owner, propertyDescriptor, initialValue)
		{
		}
	}
}
