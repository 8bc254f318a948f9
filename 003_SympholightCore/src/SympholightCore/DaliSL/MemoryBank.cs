/*
 * Stores one memory bank's address-to-value bytes. Values is a read-only view over the same
 * dictionary, so SetValue and RemoveAddress changes appear in it immediately.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Contracts.Dali;

namespace SympholightCore.DaliSL
{
    public class MemoryBank : IMemoryBank
    {
        private readonly Dictionary<byte, byte> _values;
        private readonly IReadOnlyDictionary<byte, byte> _valuesRo;

        public MemoryBank()
        {
            _values = new Dictionary<byte, byte>();
            _valuesRo = new ReadOnlyDictionary<byte, byte>(_values);
        }

        public IReadOnlyDictionary<byte, byte> Values => _valuesRo;

        public void SetValue(byte address, byte value)
        {
            // Setting an address that already has a value overwrites it.
            _values[address] = value;
        }

        public bool RemoveAddress(byte address)
        {
            return _values.Remove(address);
        }

        public bool GetValue(byte address, out byte value)
        {
            return _values.TryGetValue(address, out value);
        }

        public int GetCount()
        {
            return _values.Count;
        }
    }
}
