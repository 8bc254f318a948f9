using System;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors {
	/// <summary Text="true">
	/// Defines the data type of an enum property.
	/// </summary>
	public static class EnumBlockProperty<TEnumType> where TEnumType : struct, IConvertible {
		/// <summary>
		/// The singleton enum data type instance.
		/// </summary>
		public static readonly ValueTypeBlockDataType<TEnumType> Type = EnumDataType<TEnumType>.Instance;

	}
}
