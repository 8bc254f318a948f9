/*
 * Generic design-time block property for any ValueDescriptionPair subtype; unlike most siblings it
 * is not sealed and takes an untyped descriptor.
 */
using Torverex.Base.Data;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	internal class ValueDescriptionPairDesignTimeBlockProperty<TPair> : DesignTimeBlockProperty<TPair> where TPair : ValueDescriptionPair
	{
		public ValueDescriptionPairDesignTimeBlockProperty(BlockPropertyDescriptor descriptor, IDesignTimeBlock owner, TPair initialValue)
			: base(descriptor, owner, initialValue)
		{
		}
	}
}
