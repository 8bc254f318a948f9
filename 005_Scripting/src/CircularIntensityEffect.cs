/*
 * Presents a single runtime content object to scripts as a typed circular intensity effect. The
 * constructor looks up five properties by their string identifiers and keeps the handles. Each
 * accessor then goes through a handle's Value: getters cast what is stored, and setters write
 * straight into it. Nothing is copied into the wrapper, so every read fetches the current value
 * from the content object, and every write changes that object. Identifier and DisplayName can
 * only be read here, while RadialEffect, FillExterior and Ratio can also be set.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.PositionMappedEffects;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
    public class CircularIntensityEffect : ICircularIntensityEffect
    {
        #region Private members

        /// <summary>
        /// The single backing object that every property handle below is taken from. The
        /// RuntimeContentObject property and GetRuntimeContentObject both return this same
        /// instance.
        /// </summary>
        private readonly RuntimeContentObject _runtimeContentObject;

        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;

        private readonly RuntimeProperty _propertyRadialEffect;
        private readonly RuntimeProperty _propertyFillExterior;
        private readonly RuntimeProperty _propertyRatio;
        #endregion

        #region Constructors

        public CircularIntensityEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            // The lookups use literal identifiers, so each string must match the property's name
            // in the content object exactly. The results are stored without a check, and the
            // accessors dereference them directly.
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            
            _propertyRadialEffect = _runtimeContentObject.FindPropertyByIdentifier("RadialEffect");
            _propertyFillExterior = _runtimeContentObject.FindPropertyByIdentifier("FillExterior");
            _propertyRatio = _runtimeContentObject.FindPropertyByIdentifier("Ratio");
        }

        #endregion

        #region Public members

        public RuntimeContentObject RuntimeContentObject { get { return _runtimeContentObject; } }

        #region Implementation of IIntensity2DEffect

        public string Identifier { get { return (string)_propertyIdentifier.Value; } }

        public string DisplayName { get { return (string)_propertyDisplayName.Value; } }

        #endregion

        #region Implementation of ICircularIntensityEffect

        public RuntimeContentObject RadialEffect
        {
            // Returns the nested content object itself, not a typed wrapper around it.
            get { return (RuntimeContentObject)_propertyRadialEffect.Value; }
            set { _propertyRadialEffect.Value = value; }
        }

        public bool FillExterior
        {
            // The cast runs on every read. A value of another type, written through some other
            // path, fails here rather than when it was stored.
            get { return (bool)_propertyFillExterior.Value; }
            set { _propertyFillExterior.Value = value; }
        }

        public RatioUsages Ratio
        {
            // The setter stores any RatioUsages value as given. C# enums can hold undefined
            // values, and nothing here rejects them.
            get { return (RatioUsages)_propertyRatio.Value; }
            set { _propertyRatio.Value = value; }
        }
        #endregion

        #region Implementation of IRuntimeContentObject

        /// <summary>
        /// Gives the same instance as the RuntimeContentObject property.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }

        #endregion
        #endregion
     }
}
