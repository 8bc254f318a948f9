using System;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors {
	/// <summary Text="true">
	/// Defines the data type of a date time property.
	/// </summary>
	public static class DateTimeBlockProperty {
		/// <summary>
		/// The singleton date/time data type instance.
		/// </summary>
		public static readonly IBlockDataType<DateTime, DateTime> Type = SympholightCore.Content.Workflow.DateTimeDataType.Instance;
	}
}
