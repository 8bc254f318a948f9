using System;
using Torverex.Base.Data;
using Torverex.Base.Data.Serialization;

namespace SympholightCore.Workflow.Model.DataTypes
{
    /// <summary>
    /// This is a data type of index-string description pairs, used to present design time flavors of index values
    /// </summary>
    internal sealed class IndexDescriptionPairDataType : ValueDescriptionPairDataTypeBase<IndexDescriptionPair>
	{
		private IndexDescriptionPairDataType()
            : base(DataTypeIdentifiers.IndexDescriptionPair, false, IndexDescriptionPairDataTypeSerializer.Instance)
        {
        }

        public static IndexDescriptionPairDataType Instance = new IndexDescriptionPairDataType();

        protected override bool CanConvert(Type type)
        {
            return false;
        }

        protected override IndexDescriptionPair ConvertRuntime<T>(T value)
        {
            throw new InvalidOperationException();
        }
    }
}
