/*
 * Maps five properties of a runtime content object onto typed members. The constructor searches
 * for Identifier, DisplayName, Effect, BlendMode and Opacity by identifier one time and stores the
 * returned handles. From then on, each getter casts its handle's Value and each setter writes to
 * it. The class stores no copies of values, so what it returns always reflects the wrapped object
 * at the moment of the call. The identifier and display name cannot be changed through this
 * wrapper.
 */
using Torverex.Content.Model;

namespace Scripting {
    public class Blended2DIntensityEffect : IBlended2DIntensityEffect
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyEffect;
        private readonly RuntimeProperty _propertyBlendMode;
        private readonly RuntimeProperty _propertyOpacity;
        
        /// <summary>
        /// All lookups by identifier happen in this constructor. The five readonly handles it
        /// stores are shared by every accessor for as long as the wrapper exists.
        /// </summary>
        public Blended2DIntensityEffect(RuntimeContentObject runtimeContentObject) {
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
        /// Holds a reference to another runtime content object, stored on the wrapped object rather
        /// than in this class.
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
        /// Returns the wrapped object, the same one that the RuntimeContentObject property returns.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject() {
            return _runtimeContentObject;
        }
    }
}
