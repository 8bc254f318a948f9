/*
 * Holds one DALI device's type, a property map and memory banks keyed by bank number 1 to 254.
 * Both maps are exposed through read-only views that wrap the live dictionaries, so bank creation
 * and removal show through MemoryBanks at once. AssignMemoryBanks copies the banks into nested
 * dictionaries, encodes them as script text and stores that under the memory-banks property id.
 * The stored text is a snapshot, so it must be reassigned after later bank or value edits.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Contracts.Dali;
using Torverex.Contracts.Internal.Scripting;
using Torverex.Dali;

namespace SympholightCore.DaliSL
{
    public class DaliDeviceConfiguration : IDaliDeviceConfigurationInternal, IDaliDeviceConfiguration
    {
        /// <summary>
        /// This map is protected, so derived types can write to it directly, and the Properties
        /// view shows those writes.
        /// </summary>
        protected readonly Dictionary<string, object> _properties;
        private readonly Dictionary<byte, IMemoryBank> _memoryBanks;
        private readonly DaliDeviceTypes _deviceType;
        private readonly IReadOnlyDictionary<string, object> _propertiesRo;
        private readonly IReadOnlyDictionary<byte, IMemoryBank> _memoryBanksRo;

        public DaliDeviceConfiguration(DaliDeviceTypes deviceType)
        {
            _deviceType = deviceType;
            _properties = new Dictionary<string, object>();
            _memoryBanks = new Dictionary<byte, IMemoryBank>();
            // ReadOnlyDictionary wraps rather than copies, so these views track every later change
            // to the backing maps.
            _memoryBanksRo = new ReadOnlyDictionary<byte, IMemoryBank>(_memoryBanks);
            _propertiesRo = new ReadOnlyDictionary<string, object>(_properties);
        }

        public DaliDeviceTypes DeviceType => _deviceType;

        public IReadOnlyDictionary<string, object> Properties => _propertiesRo;

        public IReadOnlyDictionary<byte, IMemoryBank> MemoryBanks => _memoryBanksRo;

        public string GetMemoryBanksScript()
        {
            GetMemoryBanks(out Dictionary<byte, Dictionary<byte, byte>> memoryBanks);
            return DaliMemoryBanksScriptEnDeCoder.MemoryBanksToScript(memoryBanks);
        }

        /// <summary>
        /// Each bank's values are copied into a new inner dictionary, so the result stays fixed
        /// when banks change afterwards.
        /// </summary>
        public void GetMemoryBanks(out Dictionary<byte, Dictionary<byte, byte>> memoryBanks)
        {
            memoryBanks = new Dictionary<byte, Dictionary<byte, byte>>();
            foreach (KeyValuePair<byte, IMemoryBank> kvpBank in _memoryBanks)
            {
                var kvpAddr = new Dictionary<byte, byte>();
                foreach (KeyValuePair<byte, byte> kvp in kvpBank.Value.Values)
                {
                    kvpAddr[kvp.Key] = kvp.Value;
                }
                memoryBanks[kvpBank.Key] = kvpAddr;
            }
        }

        public bool CreateMemoryBank(byte bankNo)
        {
            // Valid bank numbers are 1 to 254: for example, 0 and 255 both return false.
            if (bankNo < 1 || bankNo >= 255)
            {
                return false;
            }

            // Creating a bank number that already exists replaces it with an empty bank and
            // discards its values.
            _memoryBanks[bankNo] = new MemoryBank();
            return true;
        }

        public bool RemoveMemoryBank(byte bankNo)
        {
            if (bankNo < 1 || bankNo >= 255)
            {
                return false;
            }

            // This returns false for a valid number that has no bank.
            return _memoryBanks.Remove(bankNo);
        }

        public IMemoryBank GetMemoryBank(byte bankNo)
        {
            if (bankNo < 1 || bankNo >= 255)
            {
                return null;
            }

            if (_memoryBanks.TryGetValue(bankNo, out IMemoryBank bank))
            {
                return bank;
            }

            return null;
        }

        public void AssignMemoryBanks()
        {
            // The stored value is the script string at this moment, so later edits need another
            // call.
            _properties[DaliDevicePropertyIds.PropIdMemoryBanks] = GetMemoryBanksScript();
        }
    }
}
