/*
 * Presents a runtime content object to scripts as a tangential effect. Its settings are a nested
 * TangentialEffect object, a cycle count, a FillExterior flag and a Ratio. The constructor looks
 * up six property handles by identifier and keeps them. The accessors then read the handles'
 * current Value through a cast, or write it directly, so the wrapper stores nothing of its own.
 * The settings match SpiralIntensityEffect except that this class has FillExterior where that one
 * has Radius.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.PositionMappedEffects;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
    public class TangentialIntensityEffect : ITangentialIntensityEffect
    {
        #region Private members

        private readonly RuntimeContentObject _runtimeContentObject;

        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;

        /// <summary>
        /// Handles for the four settings, assigned once in the constructor.
        /// </summary>
        private readonly RuntimeProperty _propertyTangentialEffect;
        private readonly RuntimeProperty _propertyCycles;
        private readonly RuntimeProperty _propertyFillExterior;
        private readonly RuntimeProperty _propertyRatio;
        #endregion

        #region Constructors

        public TangentialIntensityEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

            // The identifier strings must match the content object's property names exactly. No
            // result is checked before use.
            _propertyTangentialEffect = _runtimeContentObject.FindPropertyByIdentifier("TangentialEffect");
            _propertyCycles = _runtimeContentObject.FindPropertyByIdentifier("Cycles");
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

        #region Implementation of ITangentialIntensityEffect

        public RuntimeContentObject TangentialEffect
        {
            // Hands back the nested content object itself. A null stored value passes through the
            // reference cast.
            get { return (RuntimeContentObject)_propertyTangentialEffect.Value; }
            set { _propertyTangentialEffect.Value = value; }
        }

        public double Cycles
        {
            // Stored as a double, with no range check on the number of cycles.
            get { return (double)_propertyCycles.Value; }
            set { _propertyCycles.Value = value; }
        }

        public bool FillExterior
        {
            // A plain flag read and written through its handle.
            get { return (bool)_propertyFillExterior.Value; }
            set { _propertyFillExterior.Value = value; }
        }

        public RatioUsages Ratio
        {
            // The enum is written as given, with no check that the value is defined.
            get { return (RatioUsages)_propertyRatio.Value; }
            set { _propertyRatio.Value = value; }
        }
        #endregion

        #region Implementation of IRuntimeContentObject

        /// <summary>
        /// Returns the same instance as the RuntimeContentObject property.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }

        #endregion
        #endregion

 
    }
}
