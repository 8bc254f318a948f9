/*
 * Presents a runtime content object to scripts as an effect with two HdrIntensity settings,
 * StartIntensity and StopIntensity. The constructor looks up four property handles by identifier
 * and keeps them. Each accessor then works on the handle's Value: reads cast it to the declared
 * type, and writes assign it without validation. Because nothing is cached, the content object
 * remains the only store of these values.
 */
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
    public class FadeIntensity2DEffect : IFadeIntensity2DEffect
    {
        #region Private members

        private readonly RuntimeContentObject _runtimeContentObject;

        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;

        /// <summary>
        /// Handles for the two intensity endpoints. The wrapper sets no ordering between them, so a
        /// start above the stop is accepted as written.
        /// </summary>
        private readonly RuntimeProperty _propertyStartIntensity;
        private readonly RuntimeProperty _propertyStopIntensity;

        #endregion

        #region Constructors

        public FadeIntensity2DEffect(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;

            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

            // The identifier strings must match the content object's property names exactly. The
            // results are used later without a null check.
            _propertyStartIntensity = _runtimeContentObject.FindPropertyByIdentifier("StartIntensity");
            _propertyStopIntensity = _runtimeContentObject.FindPropertyByIdentifier("StopIntensity");
        }

        #endregion

        #region Public members

        public RuntimeContentObject RuntimeContentObject { get { return _runtimeContentObject; } }

        #region Implementation of IIntensity2DEffect

        public string Identifier { get { return (string) _propertyIdentifier.Value; } }
        public string DisplayName { get { return (string) _propertyDisplayName.Value; } }

        #endregion

        #region Implementation of IFadeIntensityEffect

        public HdrIntensity StartIntensity
        {
            // The cast is applied to whatever the property holds at read time.
            get { return (HdrIntensity) _propertyStartIntensity.Value; }
            set { _propertyStartIntensity.Value = value; }
        }

        public HdrIntensity StopIntensity
        {
            get { return (HdrIntensity) _propertyStopIntensity.Value; }
            set { _propertyStopIntensity.Value = value; }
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
