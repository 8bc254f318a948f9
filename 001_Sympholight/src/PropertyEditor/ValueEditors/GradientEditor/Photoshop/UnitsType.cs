namespace Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop
{
    /// <summary>
    /// Units of a unit float value of a Photoshop descriptor, as their four-character codes read
    /// by BinaryReader.ReadInt32 (little endian).
    /// </summary>
    internal enum UnitsType
    {
        /// <summary>'#Prc'</summary>
        Percent = 0x63725023,

        /// <summary>'#Ang'</summary>
        Angle = 0x676E4123,
    }
}
