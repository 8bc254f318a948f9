/*
 * Supplies typed members over a single runtime content object by caching five of its properties.
 * Construction looks up Identifier, DisplayName, Effect, BlendMode and Opacity by identifier once
 * and keeps the handles in readonly fields. Reads cast each handle's Value, and writes assign to
 * it, with no copy held in between. As a result, the wrapper always reflects and edits the
 * underlying object's current values. Only Effect, BlendMode and Opacity have setters.
 */
using Torverex.Content.Model;

namespace Scripting {
    public class Blended3DColorEffect : IBlended3DColorEffect
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyEffect;
        private readonly RuntimeProperty _propertyBlendMode;
        private readonly RuntimeProperty _propertyOpacity;
        
        /// <summary>
        /// Each property is found once here, and the handles are never reassigned, so all accessors
        /// below share these lookups.
        /// </summary>
        public Blended3DColorEffect(RuntimeContentObject runtimeContentObject) {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyEffect = _runtimeContentObject.FindPropertyByIdentifier("Effect");
            _propertyBlendMode = _runtimeContentObject.FindPropertyByIdentifier("BlendMode");
            _propertyOpacity = _runtimeContentObject.FindPropertyByIdentifier("Opacity");
        }

        public RuntimeContentObject RuntimeContentObject {
            get {
                return _runtimeContentObject;
            }
        }

        public string Identifier {
            get {
                return (string)_propertyIdentifier.Value;
            }
        }

        public string DisplayName {
            get {
                return (string)_propertyDisplayName.Value;
            }
        }

        public RuntimeContentObject Effect {
            get {
                return (RuntimeContentObject)_propertyEffect.Value;
            }
            set {
                _propertyEffect.Value = value;
            }
        }

        /// <summary>
        /// The stored value is a reference to another runtime content object rather than a plain
        /// value.
        /// </summary>
        public RuntimeContentObject BlendMode {
            get {
                return (RuntimeContentObject)_propertyBlendMode.Value;
            }
            set {
                _propertyBlendMode.Value = value;
            }
        }

        public float Opacity {
            get {
                return (float)_propertyOpacity.Value;
            }
            set {
                _propertyOpacity.Value = value;
            }
        }
        
        /// <summary>
        /// Returns the object given to the constructor, also available through the
        /// RuntimeContentObject property.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject() {
            return _runtimeContentObject;
        }
    }
}
