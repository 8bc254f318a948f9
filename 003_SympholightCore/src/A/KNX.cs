using System.Collections.Generic;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	/// <summary>
	/// Design-time property holding a string, and null is passed through as the initial value.
	/// </summary>
	internal sealed class KNX : DesignTimeBlockProperty<string>
	{
		public KNX(BlockPropertyDescriptor<string, string> descriptor, IDesignTimeBlock owner, string initialValue)
			: base(descriptor, owner, initialValue)
		{
		}

		/// <summary>
		/// Sets the values the property offers for choice.
		/// </summary>
		internal void D(IList<string> values)
		{
			UpdateAvailableValues(values);
		}
	}
}
