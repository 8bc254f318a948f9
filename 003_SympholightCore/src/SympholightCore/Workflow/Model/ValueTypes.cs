using System;
using SympholightCore.Workflow.Model.Runtime;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// The port and property value types by the names version 3 workflow files saved them under,
    /// as PersistentWorkflowModelUpdater3To4 reads them. The explicit types are the converter
    /// block's type markers (the updater keys the converter's conversion lists with these names);
    /// the legacy generic and narrow types have no class in the program any more, so the nested
    /// markers below carry their names.
    /// </summary>
    public static class ValueTypes
    {
        public static readonly Type String = typeof(StringType);
        public static readonly Type Int64 = typeof(Int64Type);
        public static readonly Type Double = typeof(DoubleType);
        public static readonly Type Bool = typeof(BoolType);
        public static readonly Type Object = typeof(ObjectType);
        public static readonly Type Any = typeof(AnyType);

        public static readonly Type Char = typeof(CharType);
        public static readonly Type Byte = typeof(ByteType);
        public static readonly Type Int16 = typeof(Int16Type);
        public static readonly Type Int32 = typeof(Int32Type);
        public static readonly Type StringListLegacy = typeof(StringListLegacyType);
        public static readonly Type Typeless = typeof(TypelessType);
        public static readonly Type PortType = typeof(PortTypeType);
        public static readonly Type DontCare = typeof(DontCareType);
        public static readonly Type Value = typeof(ValueType);
        public static readonly Type Channel = typeof(ChannelType);

        private sealed class CharType { }
        private sealed class ByteType { }
        private sealed class Int16Type { }
        private sealed class Int32Type { }
        private sealed class StringListLegacyType { }
        private sealed class TypelessType { }
        private sealed class PortTypeType { }
        private sealed class DontCareType { }
        private sealed class ValueType { }
        private sealed class ChannelType { }
    }
}
