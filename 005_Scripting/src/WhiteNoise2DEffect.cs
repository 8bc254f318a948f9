/*
 * Presents a runtime content object to scripts as a white noise effect with no settings beyond
 * Identifier and DisplayName. The constructor resolves those two handles by identifier, and both
 * getters read their current Value through a string cast.
 */
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
    public class WhiteNoise2DEffect: IWhiteNoiseEffect2D
    {
        #region Private members

        /// <summary>
        /// The backing object, returned unchanged by RuntimeContentObject and
        /// GetRuntimeContentObject.
        /// </summary>
        private readonly RuntimeContentObject _runtimeContentObject;

        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;

        #endregion

        #region Constructors

        public WhiteNoise2DEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            // Only the two naming properties are looked up. The results are used without a null
            // check.
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
        }

        #endregion

        #region Public members

        public RuntimeContentObject RuntimeContentObject { get { return _runtimeContentObject; } }

        #region Implementation of IIntensity2DEffect

        public string Identifier { get { return (string)_propertyIdentifier.Value; } }
        public string DisplayName { get { return (string)_propertyDisplayName.Value; } }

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
