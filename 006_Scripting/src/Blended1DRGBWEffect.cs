/*
 * Wraps a single runtime content object and exposes five of its properties under typed names. The
 * constructor resolves each property by its identifier string a single time and keeps the handles.
 * Getters cast the handle's Value to string, RuntimeContentObject or float, and setters assign to
 * Value directly. Because nothing is copied into this class, reads and writes always act on the
 * wrapped object's current state. Identifier and DisplayName have getters only.
 */
using Torverex.Content.Model;

namespace Scripting {
    public class Blended1DRGBWEffect : IBlended1DRGBWEffect
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyEffect;
        private readonly RuntimeProperty _propertyBlendMode;
        private readonly RuntimeProperty _propertyOpacity;
        
        /// <summary>
        /// The handles are found once here and never replaced, so every accessor below works
        /// through the same five properties.
        /// </summary>
        public Blended1DRGBWEffect(RuntimeContentObject runtimeContentObject) {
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
        /// The value stored here is another runtime content object, referenced rather than copied
        /// into this wrapper.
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
        /// Returns the same wrapped object that the RuntimeContentObject property gives.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject() {
            return _runtimeContentObject;
        }
    }
}
