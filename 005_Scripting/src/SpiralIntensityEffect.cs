/*
 * Presents a runtime content object to scripts as a spiral effect. Its settings are a nested
 * TangentialEffect object, a cycle count, a radius and a Ratio. The constructor resolves six
 * property handles by string identifier. Each accessor then reads the handle's current Value
 * through a cast, or assigns to it without validation, so all state lives in the content object.
 * The set of settings matches TangentialIntensityEffect, except that Radius stands where that
 * class has FillExterior.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.PositionMappedEffects;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
    public class SpiralIntensityEffect : IIntensitySpiralEffect
	{
        #region Private members

        private readonly RuntimeContentObject _runtimeContentObject;

        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;

        /// <summary>
        /// Handles for the four spiral settings, all assigned once in the constructor.
        /// </summary>
        private readonly RuntimeProperty _propertyTangentialEffect;
        private readonly RuntimeProperty _propertyCycles;
        private readonly RuntimeProperty _propertyRadius;
        private readonly RuntimeProperty _propertyRatio;
        #endregion

        #region Constructors

        public SpiralIntensityEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

            // The lookups depend on exact identifier strings. The handles are stored unchecked and
            // dereferenced by every accessor.
            _propertyTangentialEffect = _runtimeContentObject.FindPropertyByIdentifier("TangentialEffect");
            _propertyCycles = _runtimeContentObject.FindPropertyByIdentifier("Cycles");
            _propertyRadius = _runtimeContentObject.FindPropertyByIdentifier("Radius");
            _propertyRatio = _runtimeContentObject.FindPropertyByIdentifier("Ratio");
        }

        #endregion

        #region Public members

        public RuntimeContentObject RuntimeContentObject { get { return _runtimeContentObject; } }

        #region Implementation of IIntensity2DEffect

        public string Identifier { get { return (string)_propertyIdentifier.Value; } }

        public string DisplayName { get { return (string)_propertyDisplayName.Value; } }

        #endregion

        #region Implementation of IIntensitySpiralEffect

        public RuntimeContentObject TangentialEffect
        {
            // Returns the nested content object as stored, not a typed wrapper. A null stored
            // value comes back as null.
            get { return (RuntimeContentObject)_propertyTangentialEffect.Value; }
            set { _propertyTangentialEffect.Value = value; }
        }

        public double Cycles
        {
            // Cycles is a double, so fractional counts are stored as given. No range check is
            // made.
            get { return (double)_propertyCycles.Value; }
            set { _propertyCycles.Value = value; }
        }

        public double Radius
        {
            // Written without bounds. Zero or a negative radius reaches the content object
            // unchanged.
            get { return (double)_propertyRadius.Value; }
            set { _propertyRadius.Value = value; }
        }

        public RatioUsages Ratio
        {
            // The enum value is stored with no check that it is a defined RatioUsages member.
            get { return (RatioUsages)_propertyRatio.Value; }
            set { _propertyRatio.Value = value; }
        }
        #endregion

        #region Implementation of IRuntimeContentObject

        /// <summary>
        /// Returns the backing object, identical to the RuntimeContentObject property.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }

        #endregion
        #endregion

    }
}
