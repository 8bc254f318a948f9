/*
 * Presents one runtime content object as a typed object with five named properties. The
 * constructor looks up Identifier, DisplayName, Effect, BlendMode and Opacity by identifier once
 * and keeps the handles. Every accessor after that reads or writes the handle's Value and casts
 * it. The class holds no values of its own, so each read returns what the property holds at that
 * moment, and each write goes to the wrapped object. Identifier and DisplayName can only be read
 * here.
 */
using Torverex.Content.Model;

namespace Scripting {
    public class Blended1DColorEffect : IBlended1DColorEffect
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyEffect;
        private readonly RuntimeProperty _propertyBlendMode;
        private readonly RuntimeProperty _propertyOpacity;
        
        /// <summary>
        /// Each name is looked up only here, and the handles are readonly, so later accessors reuse
        /// them instead of searching again.
        /// </summary>
        public Blended1DColorEffect(RuntimeContentObject runtimeContentObject) {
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

        /// <summary>
        /// Effect and BlendMode hold references to other runtime content objects rather than plain
        /// values.
        /// </summary>
        public RuntimeContentObject Effect {
            get {
                return (RuntimeContentObject)_propertyEffect.Value;
            }
            set {
                _propertyEffect.Value = value;
            }
        }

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
        /// Returns the same object as the RuntimeContentObject property.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject() {
            return _runtimeContentObject;
        }
    }
}
