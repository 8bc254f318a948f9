/*
 * Presents a runtime content object to scripts as a noise effect with seven tuning settings:
 * Frequency, Amplitude, Persistence, Octaves, Lacunarity, Offset and Speed. The constructor
 * resolves nine property handles by string identifier and keeps them. Each accessor reads the
 * handle's current Value through a cast, or writes a new Value with no range check. The wrapper
 * stores none of the values itself, so the content object is the only source of truth. Identifier
 * and DisplayName cannot be set here.
 */
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
    public class SimplexNoiseEffect: ISimplexNoiseEffect
    {
        #region Private members

        private readonly RuntimeContentObject _runtimeContentObject;

        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;

        /// <summary>
        /// Handles for the seven noise settings, assigned once in the constructor.
        /// </summary>
        private readonly RuntimeProperty _propertyFrequency;
        private readonly RuntimeProperty _propertyAmplitude;
        private readonly RuntimeProperty _propertyPersistence;
        private readonly RuntimeProperty _propertyOctaves;
        private readonly RuntimeProperty _propertyLacunarity;
        private readonly RuntimeProperty _propertyOffset;
        private readonly RuntimeProperty _propertySpeed;

        #endregion

        #region Constructors

        public SimplexNoiseEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

            // The identifier strings must match the content object's property names exactly. Each
            // handle is used later without a null check.
            _propertyFrequency = _runtimeContentObject.FindPropertyByIdentifier("Frequency");
            _propertyAmplitude = _runtimeContentObject.FindPropertyByIdentifier("Amplitude");
            _propertyPersistence = _runtimeContentObject.FindPropertyByIdentifier("Persistence");
            _propertyOctaves = _runtimeContentObject.FindPropertyByIdentifier("Octaves");
            _propertyLacunarity = _runtimeContentObject.FindPropertyByIdentifier("Lacunarity");
            _propertyOffset = _runtimeContentObject.FindPropertyByIdentifier("Offset");
            _propertySpeed = _runtimeContentObject.FindPropertyByIdentifier("Speed");
        }

        #endregion

        #region Public members

        public RuntimeContentObject RuntimeContentObject { get { return _runtimeContentObject; } }

        #region Implementation of IIntensity2DEffect

        public string Identifier { get { return (string)_propertyIdentifier.Value; } }
        public string DisplayName { get { return (string)_propertyDisplayName.Value; } }

        #endregion


        #region Implementation of ISimplexNoiseEffect

        public double Frequency
        {
            // Written as given. Zero or negative frequencies are not rejected here.
            get { return (double)_propertyFrequency.Value; }
            set { _propertyFrequency.Value = value; }
        }

        public double Amplitude
        {
            // The setter assigns any double, including negatives, straight to the property.
            get { return (double)_propertyAmplitude.Value; }
            set { _propertyAmplitude.Value = value; }
        }

        public double Persistence    
        {
            // No clamping takes place. The stored persistence is whatever was last written.
            get { return (double)_propertyPersistence.Value; }
            set { _propertyPersistence.Value = value; }
        }
        
        public int Octaves    
        {
            // Octaves is the only integer among these settings, so the getter's cast expects an
            // int to be stored. Zero and negative counts are not rejected by this class.
            get { return (int)_propertyOctaves.Value; }
            set { _propertyOctaves.Value = value; }
        }
      
        public double Lacunarity    
        {
            // Stored without validation, like the other double settings here.
            get { return (double)_propertyLacunarity.Value; }
            set { _propertyLacunarity.Value = value; }
        }

        public float Offset
        {
            // Offset is the only float among these settings. Its getter casts to float, unlike the
            // double casts around it, so a value written for this property should be a float.
            get { return (float)_propertyOffset.Value; }
            set { _propertyOffset.Value = value; }
        }

        public double Speed
        {
            // The setter assigns the speed directly, with no sign or range check.
            get { return (double)_propertySpeed.Value; }
            set { _propertySpeed.Value = value; }
        }
        #endregion

        #region Implementation of IRuntimeContentObject

        /// <summary>
        /// Returns the backing object, the same instance as the RuntimeContentObject property.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }

        #endregion

        #endregion



    }
}
