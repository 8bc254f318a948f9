/*
 * Sealed runtime block property holding a DateTime; it passes owner, descriptor and initial value
 * unchanged to the generic base.
 */
using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
	sealed class DateTimeRuntimeBlockProperty : RuntimeBlockProperty<DateTime>
	{
		public DateTimeRuntimeBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor<DateTime, DateTime> propertyDescriptor, DateTime initialValue)
			: base(owner, propertyDescriptor, initialValue)
		{
		}
	}
}
