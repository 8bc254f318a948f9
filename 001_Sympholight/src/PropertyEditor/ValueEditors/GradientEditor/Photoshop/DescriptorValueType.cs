namespace Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop
{
    /// <summary>
    /// Types of the values in a Photoshop descriptor, as their four-character codes read from the
    /// file by BinaryReader.ReadInt32 (little endian).
    /// </summary>
    internal enum DescriptorValueType
    {
        /// <summary>'Objc'</summary>
        Descriptor = 0x636A624F,

        /// <summary>'VlLs'</summary>
        List = 0x734C6C56,

        /// <summary>'TEXT'</summary>
        UnicodeString = 0x54584554,

        /// <summary>'enum'</summary>
        Enumerated = 0x6D756E65,

        /// <summary>'doub'</summary>
        Double = 0x62756F64,

        /// <summary>'long'</summary>
        Long = 0x676E6F6C,

        /// <summary>'UntF'</summary>
        UnitFloat = 0x46746E55,

        /// <summary>'bool'</summary>
        Boolean = 0x6C6F6F62,

        /// <summary>'tdta'</summary>
        RawData = 0x61746474,
    }
}
