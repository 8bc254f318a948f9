/*
 * Gives typed access to one runtime content object through five properties it resolves by
 * identifier. Construction finds Identifier, DisplayName, Effect, BlendMode and Opacity once and
 * stores the resulting handles in readonly fields. Each property then goes through its handle's
 * Value with a cast to string, RuntimeContentObject or float. No value is cached in this class, so
 * a setter changes the wrapped object directly and a getter sees its current contents. Only
 * Effect, BlendMode and Opacity can be set.
 */
using Torverex.Content.Model;

namespace Scripting {
    public class Blended1DIntensityEffect : IBlended1DIntensityEffect
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyEffect;
        private readonly RuntimeProperty _propertyBlendMode;
        private readonly RuntimeProperty _propertyOpacity;
        
        /// <summary>
        /// This is the only place that calls FindPropertyByIdentifier, so all five lookups are done
        /// once for each wrapper.
        /// </summary>
        public Blended1DIntensityEffect(RuntimeContentObject runtimeContentObject) {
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
        /// The cast in the getter requires the stored value to be a float.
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
        /// Gives the same wrapped object as the RuntimeContentObject property, in method form.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject() {
            return _runtimeContentObject;
        }
    }
}
