/*
 * Sealed runtime block property for a struct type T that implements IConvertible, built from an
 * EnumBlockPropertyDescriptor<T> and an initial value.
 */
using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
	sealed class EnumRuntimeBlockProperty<T> : RuntimeBlockProperty<T>
		where T: struct, IConvertible
	{
		public EnumRuntimeBlockProperty(RuntimeBlock owner, EnumBlockPropertyDescriptor<T> propertyDescriptor, T initialValue)
			: base(owner, propertyDescriptor, initialValue)
		{
		}
	}
}
