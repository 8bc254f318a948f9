/*
 * Design-time block property holding a string; beyond the base behaviour it lets code in this
 * assembly replace the list of values offered for choice by passing it to UpdateAvailableValues.
 */
using System.Collections.Generic;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	internal sealed class StringDesignTimeBlockProperty : DesignTimeBlockProperty<string>
	{
		public StringDesignTimeBlockProperty(BlockPropertyDescriptor<string, string> descriptor, IDesignTimeBlock owner, string initialValue)
			: base(descriptor, owner, initialValue)
		{
		}

		/// <summary>
		/// Sets the values the property offers for choice.
		/// </summary>
		internal void SetAvailableValues(IList<string> values)
		{
			UpdateAvailableValues(values);
		}
	}
}
