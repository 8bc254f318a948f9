/*
 * A sequential-layout struct of three ints, so in memory its fields keep the declared order
 * Height, X, Y.
 */
using System.Runtime.InteropServices;

namespace Sympholight.Wave3D.Materials
{
    /// <summary>
    /// ChannelTextureMemoryBlocks
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ChannelTextureMemoryBlocks
    {
        public int Height;

        public int X;

        public int Y;
    }
}
