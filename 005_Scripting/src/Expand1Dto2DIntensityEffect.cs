/*
 * Presents a runtime content object to scripts as an effect that holds one nested effect object
 * together with a Ratio setting. The constructor resolves four property handles by identifier
 * once. After that, each getter casts the handle's current Value and each setter writes the
 * handle's Value directly. No values are cached, so the wrapper always mirrors the content object.
 * Identifier and DisplayName are read-only through this class.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.PositionMappedEffects;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
    public class Expand1Dto2DIntensityEffect: ISpan1DTo2DIntensityEffect
	{
        #region Private members

        /// <summary>
        /// The backing object, exposed unchanged through RuntimeContentObject and
        /// GetRuntimeContentObject.
        /// </summary>
        private readonly RuntimeContentObject _runtimeContentObject;

        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;

        private readonly RuntimeProperty _property_1DEffect;
        private readonly RuntimeProperty _propertyRatio;
        #endregion

        #region Constructors

        public Expand1Dto2DIntensityEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

            // The identifier string includes the leading underscore, matching the C# property name
            // _1DEffect. Changing either side alone breaks the lookup.
            _property_1DEffect = _runtimeContentObject.FindPropertyByIdentifier("_1DEffect");
            _propertyRatio = _runtimeContentObject.FindPropertyByIdentifier("Ratio");
        }

        #endregion

        #region Public members

        public RuntimeContentObject RuntimeContentObject { get { return _runtimeContentObject; } }

        #region Implementation of IIntensity2DEffect

        public string Identifier { get { return (string)_propertyIdentifier.Value; } }

        public string DisplayName { get { return (string)_propertyDisplayName.Value; } }

        #endregion

        #region Implementation of ISpan1DTo2DIntensityEffect

        public RuntimeContentObject _1DEffect
        {
            // Hands back the nested content object as stored, without wrapping it.
            get { return (RuntimeContentObject)_property_1DEffect.Value; }
            set { _property_1DEffect.Value = value; }
        }

        public RatioUsages Ratio
        {
            // Writes the enum value with no check that it is a defined RatioUsages member.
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
