/*
 * Turns one runtime content object into a typed object with five properties found by identifier.
 * When constructed, it resolves Identifier, DisplayName, Effect, BlendMode and Opacity once and
 * stores the handles. Each getter then casts the handle's Value to string, RuntimeContentObject or
 * float, and each setter assigns Value directly. Because the class holds nothing but these
 * handles, every read and write acts on the wrapped object as it is at that moment. Identifier and
 * DisplayName are read-only here.
 */
using Torverex.Content.Model;

namespace Scripting {
    public class Blended3DIntensityEffect : IBlended3DIntensityEffect
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyEffect;
        private readonly RuntimeProperty _propertyBlendMode;
        private readonly RuntimeProperty _propertyOpacity;
        
        /// <summary>
        /// These are the only identifier lookups, so later property access never searches the
        /// object again.
        /// </summary>
        public Blended3DIntensityEffect(RuntimeContentObject runtimeContentObject) {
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

        public RuntimeContentObject BlendMode {
            get {
                return (RuntimeContentObject)_propertyBlendMode.Value;
            }
            set {
                _propertyBlendMode.Value = value;
            }
        }

        /// <summary>
        /// The cast on read means Opacity must hold a float value.
        /// </summary>
        public float Opacity {
            get {
                return (float)_propertyOpacity.Value;
            }
            set {
                _propertyOpacity.Value = value;
            }
        }
        
        /// <summary>
        /// Gives the same wrapped object as the RuntimeContentObject property, as a method call.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject() {
            return _runtimeContentObject;
        }
    }
}
