/*
 * Gives script code typed access to a cue's stored data by wrapping one RuntimeContentObject.
 * Property handles are resolved by name once, in the constructor. Each getter then casts the
 * handle's live Value and each setter assigns to it, so a read always shows the object's current
 * state. Identifier and DisplayName are read-only through this wrapper.
 */
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using log4net;

namespace Scripting
{
    public class Cue : ISequenceCue, IRuntimeContentObject
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyLength;
        private readonly RuntimeProperty _propertyIsSkipStopPosition;
        public Cue(RuntimeContentObject runtimeContentObject)
        {
            // Assigned before the lookups, which are all made through this field.
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyLength = _runtimeContentObject.FindPropertyByIdentifier("Length");
            _propertyIsSkipStopPosition = _runtimeContentObject.FindPropertyByIdentifier("IsSkipStopPosition");
        }
        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }
        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        public long Length
        {
            // Unboxing to long throws if the stored value is null or is a boxed value of another
            // numeric type, such as an int.
            get { return (long)_propertyLength.Value; }
            set { _propertyLength.Value = value; }
        }
        public bool IsSkipStopPosition
        {
            // Same rule as Length: the stored value must be a boxed bool, or the read throws.
            get { return (bool)_propertyIsSkipStopPosition.Value; }
            set { _propertyIsSkipStopPosition.Value = value; }
        }
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
