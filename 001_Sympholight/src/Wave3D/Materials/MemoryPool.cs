using A;
using System.Collections.Generic;

namespace Sympholight.Wave3D.Materials
{
    /// <summary>
    /// Holds a list of memory blocks together with two size values
    /// </summary>
    internal sealed class MemoryPool
    {
        /// <summary>
        /// First size value of the pool
        /// </summary>
        public int Size;

        /// <summary>
        /// Second size value of the pool
        /// </summary>
        public int Used;

        /// <summary>
        /// The memory blocks of the pool
        /// </summary>
        public LinkedList<MemoryObject> Blocks;

        /// <summary>
        /// Creates a new instance of the MemoryPool class
        /// </summary>
        public MemoryPool()
        {
            // Both sizes come from OF.IQ lookups rather than literals, so their values are fixed
            // only at run time.
            this.Size = OF.IQ(29769);
            this.Used = OF.IQ(29773);
            // The block list starts out absent, and HasBlocks reports false until a list is
            // assigned.
            this.Blocks = null;
        }

        /// <summary>
        /// Gets whether the block list has been created
        /// </summary>
        public bool HasBlocks
        {
            get { return this.Blocks != null; }
        }
    }
}
