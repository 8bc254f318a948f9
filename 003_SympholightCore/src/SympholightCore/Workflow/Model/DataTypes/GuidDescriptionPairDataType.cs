using System;
using Torverex.Base.Data;
using Torverex.Base.Data.Serialization;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.DataTypes
{
    /// <summary>
    /// This is a data type of guid-string description pairs, used to present design time flavors of guid values
    /// </summary>
    internal sealed class GuidDescriptionPairDataType : ValueDescriptionPairDataTypeBase<GuidDescriptionPair>
	{
        private GuidDescriptionPairDataType()
            : base(DataTypeIdentifiers.GuidDescriptionPair, false, GuidDescriptionPairSerializer.Instance)
		{
		}

		public static GuidDescriptionPairDataType Instance = new GuidDescriptionPairDataType();

		protected override bool CanConvert(Type type)
		{
			return false;
		}

		protected override GuidDescriptionPair ConvertRuntime<T>(T value)
		{
			throw new InvalidOperationException();
		}
	}
}
