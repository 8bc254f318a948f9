using A;

namespace Sympholight.Wave3D.Materials
{
    /// <summary>
    /// Represents a block in memory where geometric data is stored
    /// </summary>
    public class MemoryObject
    {
        /// <summary>
        /// Gets/Sets the length of this object in memory
        /// </summary>
        public int Length;

        /// <summary>
        /// Controls whether this block is free or in use
        /// </summary>
        public bool Allocated;

        /// <summary>
        /// Gets/Sets the position of this block in the super buffer
        /// </summary>
        public int Position;

        /// <summary>
        /// Creates a new instance of the MemoryObject class
        /// </summary>
        public MemoryObject()
        {
            // A new block has no size, is free, and sits at the start of the super buffer until a
            // position is assigned.
            this.Length = 0;
            this.Allocated = false;
            this.Position = 0;
        }

        /// <summary>
        /// Clones this memory object
        /// </summary>
        /// <returns>Returns a clone of this object</returns>
        public MemoryObject Clone()
        {
            // The copy is independent, so changing the clone's fields leaves this block unchanged.
            return new MemoryObject()
            {
                Length = this.Length,
                Allocated = this.Allocated,
                Position = this.Position
            };
        }
    }
}
