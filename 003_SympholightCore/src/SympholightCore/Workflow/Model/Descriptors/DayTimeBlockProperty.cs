using System;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors {
	/// <summary Text="true">
	/// Defines the data type of a day time property.
	/// </summary>
	public static class DayTimeBlockProperty {
		/// <summary>
		/// The singleton day time data type instance.
		/// </summary>
		public static readonly IBlockDataType<DateTime, DateTime> Type = SympholightCore.Content.Workflow.DayTimeDataType.Instance;
	}
}
