/*
 * Pairs a buffer index with a pointer; both are plain ints.
 */
namespace Sympholight.Wave3D.Materials
{
    public struct Mapping
    {
        public int BufferIndex;

        public int Pointer;
    }
}
