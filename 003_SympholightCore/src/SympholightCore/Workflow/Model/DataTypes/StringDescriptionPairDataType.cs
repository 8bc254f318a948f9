using System;
using Torverex.Base.Data;
using Torverex.Base.Data.Serialization;

namespace SympholightCore.Workflow.Model.DataTypes
{
    /// <summary>
    /// This is a data type of string-string description pairs, used to present design time flavors of string values
    /// </summary>
    internal sealed class StringDescriptionPairDataType : ValueDescriptionPairDataTypeBase<StringDescriptionPair>
    {
        private StringDescriptionPairDataType()
            : base(DataTypeIdentifiers.StringDescriptionPair, false, StringDescriptionPairSerializer.Instance)
        {
        }

        public static StringDescriptionPairDataType Instance = new StringDescriptionPairDataType();

        protected override bool CanConvert(Type type)
        {
            return false;
        }

        protected override StringDescriptionPair ConvertRuntime<T>(T value)
        {
            throw new InvalidOperationException();
        }
    }
}
