/*
 * Exposes a fade setting's stored data to scripts through a thin wrapper over one
 * RuntimeContentObject. Handles for Identifier, DisplayName, Length and IsEnabled are looked up
 * once when the wrapper is built. Each property then reads or writes its handle's Value directly.
 * Apart from those handles, the wrapper keeps no state of its own.
 */
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using log4net;

namespace Scripting
{
    public class FadeConfiguration : IFadeConfiguration, IRuntimeContentObject
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyLength;
        private readonly RuntimeProperty _propertyIsEnabled;
        public FadeConfiguration(RuntimeContentObject runtimeContentObject)
        {
            // Set first, because every lookup below is made through this field.
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyLength = _runtimeContentObject.FindPropertyByIdentifier("Length");
            _propertyIsEnabled = _runtimeContentObject.FindPropertyByIdentifier("IsEnabled");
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
            // The unboxing cast needs a boxed long, so a null or an int stored here makes the read
            // throw.
            get { return (long)_propertyLength.Value; }
            set { _propertyLength.Value = value; }
        }
        public bool IsEnabled
        {
            // The stored value must be a boxed bool; anything else, null included, makes this read
            // throw.
            get { return (bool)_propertyIsEnabled.Value; }
            set { _propertyIsEnabled.Value = value; }
        }
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
