using System.Collections.Generic;

namespace Torverex.Contracts.Dali
{
    /// <summary>
    /// A memory bank of a DALI device: the values to write at its locations.
    /// </summary>
    public interface IMemoryBank
    {
        /// <summary>
        /// The value of each location that has one.
        /// </summary>
        IReadOnlyDictionary<byte, byte> Values { get; }

        void SetValue(byte address, byte value);

        bool RemoveAddress(byte address);

        bool GetValue(byte address, out byte value);

        int GetCount();
    }
}
