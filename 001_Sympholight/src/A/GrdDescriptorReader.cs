using System;
using System.IO;
using Sympholight.PropertyEditor.ValueEditors.GradientEditor.Photoshop;

namespace A
{
    /// <summary>
    /// The descriptor readers of <see cref="GrdFile"/> under the names the colour and stop readers
    /// in this namespace call them by.
    /// </summary>
    internal static class GrdDescriptorReader
    {
        /// <summary>A big-endian 4-byte integer (<see cref="GrdFile.ReadInt32"/>).</summary>
        internal static Int32 ReadInt32(BinaryReader reader) => GrdFile.ReadInt32(reader);

        /// <summary>A descriptor key (<see cref="GrdFile.ReadTypeKey"/>).</summary>
        internal static DescriptorKey ReadTypeKey(BinaryReader reader) => GrdFile.ReadTypeKey(reader);

        /// <summary>A typed descriptor value (<see cref="GrdFile.ReadValue"/>).</summary>
        internal static Object ReadValue(BinaryReader reader) => GrdFile.ReadValue(reader);
    }
}
