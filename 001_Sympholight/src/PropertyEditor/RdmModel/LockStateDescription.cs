/*
 * Immutable pair of a lock state byte and its display name, created only within the assembly.
 */
namespace Sympholight.PropertyEditor.RdmModel
{
    public class LockStateDescription
    {
        private readonly byte _stateId;
        private readonly string _name;

        internal LockStateDescription(byte stateId, string name)
        {
            _stateId = stateId;
            _name = name;
        }

        public byte StateId => _stateId;

        public string Name => _name;
    }
}
