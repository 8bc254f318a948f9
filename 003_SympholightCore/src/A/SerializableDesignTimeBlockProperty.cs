/*
 * Generic design-time block property for any ISerializableData type, taking the matching
 * SerializableBlockPropertyDescriptor and an initial value of that same type.
 */
using Torverex.Base.Utils;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	internal sealed class SerializableDesignTimeBlockProperty<TData> : DesignTimeBlockProperty<TData> where TData : ISerializableData
	{
		public SerializableDesignTimeBlockProperty(SerializableBlockPropertyDescriptor<TData> descriptor, IDesignTimeBlock owner, TData initialValue)
			: base(descriptor, owner, initialValue)
		{
		}
	}
}
